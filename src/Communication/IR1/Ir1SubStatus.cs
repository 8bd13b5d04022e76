/*
 * Lays out the sub status payload field by field. With sequential layout and Pack = 1 there is no
 * padding, so each field's offset is the sum of the sizes before it, and the struct is 88 bytes.
 * UtilityManager.ByteToStruct copies a payload into it and leaves any fields past a short payload
 * at zero. Reordering, adding or resizing a field therefore shifts every later field.
 */
using System.Runtime.InteropServices;

namespace Communication.IR1
{
    /// <summary>
    /// The payload of the sub status reply (command 0x16), in the order that SubStatus.ParseData reads it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Ir1SubStatus
    {
        /// <summary>
        /// Offset 0: the ten 2-byte fields up to ulOutputPowerOffset fill bytes 0 to 19.
        /// </summary>
        public short dlLteRssi;
        public short ulLteRssi;
        public ushort dlLteInputPowerOffset;
        public ushort ulLteInputPowerOffset;
        public short dlDspInput;
        public short ulDspInput;
        public short dlOutputPower;
        public short ulOutputPower;
        public ushort dlOutputPowerOffset;
        public ushort ulOutputPowerOffset;
        /// <summary>
        /// The 19 one-byte fields from here to errState take offsets 20 to 38.
        /// </summary>
        public byte dlDncOffsetAtt;
        public byte ulDncOffsetAtt;
        public byte dlUpcOffsetAtt;
        public byte ulUpcOffsetAtt;
        public byte nfAtt;
        public byte dlAtt1;
        public byte dlAtt2;
        public byte dlAtt3;
        public byte dlAtt4;
        public byte ulAtt1;
        public byte ulAtt2;
        public byte ulAtt3;
        public byte ulAtt4;
        public byte dlDncTempAtt;
        public byte ulDncTempAtt;
        public byte dlUpcTempAtt;
        public byte ulUpcTempAtt;
        public byte errHdr;
        public byte errState;
        /// <summary>
        /// Offset 39: with no padding, the 2-byte fields from here start on odd offsets.
        /// </summary>
        public short dlIdu;
        public short ulIdu;
        public ushort dlIduOffset;
        public ushort ulIduOffset;
        /// <summary>
        /// Signed bytes at offsets 47 to 50, one for each LTE bandwidth.
        /// </summary>
        public sbyte lte5MWindowShift;
        public sbyte lte10MWindowShift;
        public sbyte lte15MWindowShift;
        public sbyte lte20MWindowShift;
        public byte rfModeSwitch;
        public byte bypass;
        public byte tempAttSwitch;
        public ushort dlPamAdcValue;
        public ushort ulPamAdcValue;
        public short dlPamOutputPower;
        public short ulPamOutputPower;
        public sbyte dlPamOutputOffset;
        public sbyte ulPamOutputOffset;
        public ushort hpaTxCnt;
        public ushort hpaRxCnt;
        public byte hpaVersion;
        public short dlHpaOutputPwr;
        public short ulHpaOutputPwr;
        public ushort dlHpaOutputPwrOffset;
        public ushort ulHpaOutputPwrOffset;
        public ushort dlOutputDelay1900M;
        public ushort ulOutputDelay1900M;
        public byte shutdownDelayValue;
        public byte modelSelect;
        public short dspTemp;
        public sbyte dspTempOffset;
        public byte dspTempAlarmThreshold;
        /// <summary>
        /// Offset 87 is the last byte, so a payload of 87 bytes or fewer leaves it 0.
        /// </summary>
        public sbyte HpaTemp;
    }
}

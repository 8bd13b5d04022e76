using System.Runtime.InteropServices;

namespace Communication.IR1
{
    /// <summary>
    /// The payload of the main status reply (command 0x01, id 0x01), in the order that MainWindow.Status and MainStatus.ParseData read it.
    /// Values shown ÷10 are tenths; the alarm fields are bit flags.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Ir1MainStatus
    {
        public short temperature;
        public ushort icmVersion;
        public ushort dspVersion;
        public byte model;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
        public byte[] icmSerialNumber;

        public short dlLteRssi;
        public short ulLteRssi;
        public byte dlUserAttn;
        public byte ulUserAttn;
        public byte dlCurrentGain;
        public byte ulCurrentGain;
        public short dlOutputPower;
        public short ulOutputPower;
        public short dlIsolation;
        public short ulIsolation;
        public byte dlBandOnOff;
        public byte ulBandOnOff;
        public byte dlServiceOnOff;
        public byte ulServiceOnOff;
        public byte shutdownOnOff;
        public byte alcOnOff;
        public byte dlAlcLimit;
        public byte ulAlcLimit;
        public byte dlLowPowerLimit;
        public byte ulLowPowerLimit;
        public byte agcMode;
        public byte balanceSwitch;
        public byte balanceLevel;
        public byte ilcSwitch;
        public sbyte ilcLevel;
        public byte icsSwitch;
        public byte antennaStatus;
        public byte dlGeneralAlarmFlag;
        public byte ulGeneralAlarmFlag;
        public byte dlAmpAlarmFlag;
        public byte ulAmpAlarmFlag;
        public byte commonAlarmFlag;
        public byte dlOverOutputLevel;
        public byte ulOverOutputLevel;
        public sbyte dlLowOutputLevel;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] serviceBandSet;

        /// <summary>The bandwidth combo box's index: 5, 10, 15, 20 MHz.</summary>
        public byte lteBandwidth;

        /// <summary>The frequency offset in 100 kHz steps.</summary>
        public sbyte lteFrequencyOffset;
    }
}

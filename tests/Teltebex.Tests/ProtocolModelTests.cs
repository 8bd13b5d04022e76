/*
 * Checks how device payloads become model objects: status structs filled by
 * UtilityManager.ByteToStruct, the DownloadManager state machine driven by answer packets, and the
 * byte record that AidBuilder makes for a host-board AID. The status payload is built field by
 * field with BinaryWriter, which writes little-endian values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Communication;
using Communication.IR1;
using Utility;

namespace Teltebex.Tests
{
    public class ProtocolModelTests
    {
        [Fact]
        public void MainStatusPayloadReadsIntoTheHeaderFields()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((short)-123);             // temperature, -12.3
            writer.Write((ushort)0x0102);          // icmVersion
            writer.Write((ushort)0x0304);          // dspVersion
            writer.Write((byte)12);                // model
            writer.Write(Encoding.ASCII.GetBytes("TLX0000000001"));
            writer.Write((short)-605);             // dlLteRssi
            byte[] payload = stream.ToArray();
            // Padding to the struct's marshaled size lets the last two bytes be set by index, and
            // the zero bytes in between stay zero in the struct.
            Array.Resize(ref payload, Marshal.SizeOf<Ir1MainStatus>());
            payload[^2] = 3;                        // lteBandwidth: 20 MHz
            // 0xFD read as a signed byte is -3, which the assertion below expects.
            payload[^1] = 0xFD;                     // lteFrequencyOffset: -300 kHz

            Ir1MainStatus status = UtilityManager.ByteToStruct<Ir1MainStatus>(payload);

            Assert.Equal(-123, status.temperature);
            Assert.Equal(0x0102, status.icmVersion);
            Assert.Equal(0x0304, status.dspVersion);
            Assert.Equal(12, status.model);
            Assert.Equal("TLX0000000001", Encoding.ASCII.GetString(status.icmSerialNumber));
            Assert.Equal(-605, status.dlLteRssi);
            Assert.Equal(12, status.serviceBandSet.Length);
            Assert.Equal(3, status.lteBandwidth);
            Assert.Equal(-3, status.lteFrequencyOffset);
        }

        [Fact]
        public void ShortPayloadLeavesTheRestOfTheStructZero()
        {
            // 0x10, 0x00 is 16 in little-endian order for the first field. ByteToStruct copies
            // only these two bytes into a zeroed buffer, so every later field reads 0.
            Ir1SubStatus status = UtilityManager.ByteToStruct<Ir1SubStatus>(new byte[] { 0x10, 0x00 });

            Assert.Equal(16, status.dlLteRssi);
            Assert.Equal(0, status.ulLteRssi);
            Assert.Equal(0, status.HpaTemp);
        }

        private static void Answer(DownloadManager manager, byte subCommand, byte code)
        {
            // As DspDownload.Receive does with a frame that the device sent.
            TeltebexPacket packet = new TeltebexPacket();
            // Serializing and then deserializing sends the answer through the same parsing a
            // received frame gets; the single payload byte is the result code.
            packet.Deserialize(new TeltebexPacket { id = 0x01, command = 0x80, subCommand = subCommand, payload = new[] { code } }.Serialize());
            manager._state.CheckData(manager, packet);
        }

        [Fact]
        public void DownloadMovesThroughItsStatesOnAcceptedAnswers()
        {
            DownloadManager manager = new DownloadManager();
            Assert.IsType<StartState>(manager._state);

            // Code 0x01 accepts each step: subCommand 0x00 leaves StartState, 0x01 stays in
            // DataState, and 0x02 reaches FinalState, with errorCode recording the code each time.
            Answer(manager, 0x00, 0x01);
            Assert.IsType<DataState>(manager._state);
            Assert.Equal(1, manager.errorCode);

            Answer(manager, 0x01, 0x01);
            Assert.IsType<DataState>(manager._state);
            Assert.Equal(1, manager.errorCode);

            Answer(manager, 0x02, 0x01);
            Assert.IsType<FinalState>(manager._state);
            Assert.Equal(1, manager.errorCode);
        }

        [Fact]
        public void RefusedOrOtherAnswersKeepTheStateAndTheirErrorCode()
        {
            DownloadManager manager = new DownloadManager();
            Assert.Equal("No Reply", manager.GetErrorCode());

            Answer(manager, 0x00, 0x05);
            Assert.IsType<StartState>(manager._state);
            Assert.Equal(5, manager.errorCode);
            Assert.Contains("05", manager.GetErrorCode());

            // An accepted code under a subCommand the current state does not expect leaves the
            // state unchanged.
            Answer(manager, 0x02, 0x01);
            Assert.IsType<StartState>(manager._state);

            // Setting the state directly tests a refused final answer in DataState.
            manager._state = new DataState();
            Answer(manager, 0x02, 0x07);
            Assert.IsType<DataState>(manager._state);
        }

        [Fact]
        public void AidRecordReadsBackAsHostBoardStatusReadsItAndALongValueIsCut()
        {
            GSIAid item = AidBuilder.MakeAid(Constants.AidForHostBoard.IPv4, 17, null);
            item.value = Encoding.ASCII.GetBytes("10.0.0.1").ToList();

            List<byte> record = AidBuilder.Seriallize(item);
            // High byte first: the first two bytes of the record are the AID in big-endian order.
            ushort aid = (ushort)(record[0] * 256 + record[1] % 256);

            Assert.Equal((ushort)Constants.AidForHostBoard.IPv4, aid);
            // The third byte is the length given to MakeAid (17), and a shorter value follows it
            // unpadded.
            Assert.Equal(17, record[2]);
            Assert.Equal("10.0.0.1", Encoding.ASCII.GetString(record.GetRange(3, record.Count - 3).ToArray()));

            item.value = Enumerable.Repeat((byte)'9', 20).ToList();
            // A 20-byte value is cut to the 17-byte length, giving 3 header bytes plus 17.
            Assert.Equal(3 + 17, AidBuilder.Seriallize(item).Count);
        }
    }
}

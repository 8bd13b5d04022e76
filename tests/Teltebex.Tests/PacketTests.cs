/*
 * Checks TeltebexPacket framing and ProtocolManager's CRC: a round trip through Serialize and
 * Deserialize, refusal of altered or short frames, and the CRC check value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Communication;

namespace Teltebex.Tests
{
    public class PacketTests
    {
        private static TeltebexPacket NewPacket()
        {
            return new TeltebexPacket { id = 0x02, path = 0xFF, command = 0x17, subCommand = 0x00, payload = new byte[] { 0x01, 0xA5 } };
        }

        [Fact]
        public void SerializedFrameReadsBackAsTheSamePacket()
        {
            byte[] frame = NewPacket().Serialize();

            // The frame starts with 0x02, then id, path, command and subCommand, then the payload
            // length as two big-endian bytes (0x0002) and the payload; its last byte, at index 11,
            // is 0x03.
            Assert.Equal(new byte[] { 0x02, 0x02, 0xFF, 0x17, 0x00, 0x00, 0x02, 0x01, 0xA5 }, frame[..9]);
            Assert.Equal(0x03, frame[^1]);

            TeltebexPacket packet = new TeltebexPacket();
            packet.Deserialize(frame);
            Assert.Equal((0x02, 0xFF, 0x17, 0x00), (packet.id, packet.path, packet.command, packet.subCommand));
            Assert.Equal(new byte[] { 0x01, 0xA5 }, packet.payload);
        }

        [Theory]
        [InlineData(8)]  // payload byte: CRC disagrees
        [InlineData(11)] // end byte
        [InlineData(6)]  // length field
        public void FrameWithOneByteChangedIsRefused(int index)
        {
            byte[] frame = NewPacket().Serialize();
            // Flipping bit 4 of a single byte must make Deserialize throw FormatException.
            frame[index] ^= 0x10;

            Assert.Throws<FormatException>(() => new TeltebexPacket().Deserialize(frame));
        }

        [Fact]
        public void ShortFrameIsRefused()
        {
            Assert.Throws<FormatException>(() => new TeltebexPacket().Deserialize(new byte[] { 0x02, 0x01, 0x00 }));
        }

        [Fact]
        public void CrcIsCcittFalseAndLeavesOutTheStartOfAPacket()
        {
            List<byte> check = new List<byte>(Encoding.ASCII.GetBytes("123456789"));

            // 0x29B1 is the CRC-16/CCITT-FALSE check value for the ASCII digits 1 to 9. With the
            // flag true, a leading 0x02 is skipped and the result is the same.
            Assert.Equal(0x29B1, ProtocolManager.CreateCRC(check, false));

            check.Insert(0, 0x02);
            Assert.Equal(0x29B1, ProtocolManager.CreateCRC(check, true));
        }
    }
}

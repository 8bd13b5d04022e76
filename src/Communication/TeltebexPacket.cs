using System;
using System.Collections.Generic;

namespace Communication
{
    /// <summary>
    /// One frame: start 0x02, id, path, command, subCommand, payload length (high byte first), payload, CRC (high byte first), end 0x03.
    /// </summary>
    public class TeltebexPacket
    {
        /// <summary>The frame's first byte.</summary>
        public const byte START = 0x02;

        /// <summary>The frame's last byte.</summary>
        public const byte END = 0x03;

        /// <summary>The bytes of a frame around its payload.</summary>
        public const int FRAME_OVERHEAD = 10;

        public byte id;
        public byte path;
        public byte command;
        public byte subCommand;
        public byte[] payload = new byte[0];

        /// <summary>
        /// Writes the frame.
        /// </summary>
        /// <returns>The frame's bytes.</returns>
        public byte[] Serialize()
        {
            List<byte> frame = new List<byte>
            {
                START, id, path, command, subCommand, (byte)(payload.Length >> 8), (byte)payload.Length
            };
            frame.AddRange(payload);

            ushort crc = ProtocolManager.CreateCRC(frame, true);
            frame.Add((byte)(crc >> 8));
            frame.Add((byte)crc);
            frame.Add(END);

            return frame.ToArray();
        }

        /// <summary>
        /// Reads the fields from a frame.
        /// </summary>
        /// <param name="frame">The frame's bytes.</param>
        /// <exception cref="FormatException">The frame is short, its length disagrees, or its CRC or end byte is wrong.</exception>
        public void Deserialize(byte[] frame)
        {
            if (frame.Length < FRAME_OVERHEAD)
            {
                throw new FormatException("Frame too short: " + frame.Length + " bytes");
            }

            int length = (frame[5] << 8) | frame[6];

            if (frame.Length != length + FRAME_OVERHEAD)
            {
                throw new FormatException("Frame length " + frame.Length + " disagrees with payload length " + length);
            }

            if (frame[frame.Length - 1] != END)
            {
                throw new FormatException("Frame end byte is wrong");
            }

            List<byte> datas = new List<byte>(frame);
            ushort crc = ProtocolManager.CreateCRC(datas.GetRange(0, 7 + length), true);

            if (crc != ((frame[7 + length] << 8) | frame[8 + length]))
            {
                throw new FormatException("Frame CRC is wrong");
            }

            id = frame[1];
            path = frame[2];
            command = frame[3];
            subCommand = frame[4];
            payload = datas.GetRange(7, length).ToArray();
        }
    }
}

using System.Collections.Generic;

namespace Communication
{
    /// <summary>
    /// The protocol's checksum.
    /// </summary>
    public static class ProtocolManager
    {
        /// <summary>
        /// Creates the CRC-16/CCITT-FALSE (polynomial 0x1021, initial value 0xFFFF) of the data.
        /// </summary>
        /// <param name="datas">The data.</param>
        /// <param name="isPacket">if set to <c>true</c> the first byte, the frame's start, is left out.</param>
        /// <returns>The CRC.</returns>
        public static ushort CreateCRC(List<byte> datas, bool isPacket)
        {
            ushort crc = 0xFFFF;

            for (int i = isPacket ? 1 : 0; i < datas.Count; i++)
            {
                crc ^= (ushort)(datas[i] << 8);

                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }

            return crc;
        }
    }
}

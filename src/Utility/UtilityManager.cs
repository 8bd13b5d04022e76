using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Utility
{
    /// <summary>
    /// Conversions shared by the windows: hex text, file names and sizes, big-endian numbers and status structs.
    /// </summary>
    public static class UtilityManager
    {
        /// <summary>
        /// Writes bytes as hex text: "7E 01 A0", or in code style "0x7E, 0x01, 0xA0".
        /// </summary>
        /// <param name="data">The bytes to write.</param>
        /// <param name="codeStyle">if set to <c>true</c> each byte is written as 0xNN, separated by commas.</param>
        /// <returns>The hex text.</returns>
        public static string ByteArrayToHex(byte[] data, bool codeStyle)
        {
            if (codeStyle)
            {
                return string.Join(", ", data.Select(b => "0x" + b.ToString("X2")));
            }

            return string.Join(" ", data.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Reads hex text in either style that <see cref="ByteArrayToHex"/> writes.
        /// </summary>
        /// <param name="text">The hex text.</param>
        /// <returns>The bytes.</returns>
        /// <exception cref="FormatException">The text is not hex.</exception>
        public static byte[] HexToByte(string text)
        {
            List<byte> datas = new List<byte>();

            foreach (string item in text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string hex = item.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? item.Substring(2) : item;

                if (hex.Length == 0 || hex.Length > 2)
                {
                    throw new FormatException("Not a hex byte: " + item);
                }

                datas.Add(Convert.ToByte(hex, 16));
            }

            return datas.ToArray();
        }

        /// <summary>
        /// Gets the file's name from its path.
        /// </summary>
        /// <param name="path">The path, with \ or / between folders.</param>
        /// <returns>The file name.</returns>
        public static string SplitFileName(string path)
        {
            return path.Split('\\', '/').Last();
        }

        /// <summary>
        /// Gets the size with a unit: bytes, KB or MB.
        /// </summary>
        /// <param name="size">The size in bytes.</param>
        /// <returns>The size as text.</returns>
        public static string GetFileSize(long size)
        {
            if (size < 1024)
            {
                return size + " bytes";
            }

            if (size < 1024 * 1024)
            {
                return (size / 1024.0).ToString("0.##") + " KB";
            }

            return (size / (1024.0 * 1024.0)).ToString("0.##") + " MB";
        }

        /// <summary>
        /// Splits a 16-bit number into its high and low byte.
        /// </summary>
        /// <param name="value">The number (UInt16 or Int16).</param>
        /// <returns>{ high byte, low byte }</returns>
        public static byte[] TwoByteToByteArray(int value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// Reads a struct as Marshal lays it out; a payload shorter than the struct leaves the rest zero.
        /// </summary>
        /// <typeparam name="T">The struct type.</typeparam>
        /// <param name="data">The payload.</param>
        /// <returns>The struct.</returns>
        public static T ByteToStruct<T>(byte[] data) where T : struct
        {
            int size = Marshal.SizeOf<T>();
            byte[] buffer = new byte[size];
            Array.Copy(data, buffer, Math.Min(size, data.Length));
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);

            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
    }
}

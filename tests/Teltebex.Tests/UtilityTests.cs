/*
 * Checks UtilityManager's hex, file-name, size and byte-split helpers, and IniUtility's reads and
 * writes against a temporary file.
 */
using System;
using System.IO;
using Utility;

namespace Teltebex.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void HexTextOfBothStylesReadsBack()
        {
            byte[] data = { 0x7E, 0x01, 0xA0 };

            Assert.Equal("7E 01 A0", UtilityManager.ByteArrayToHex(data, false));
            Assert.Equal("0x7E, 0x01, 0xA0", UtilityManager.ByteArrayToHex(data, true));
            // Both styles read back to the same bytes, because HexToByte splits on spaces and
            // commas and drops a 0x prefix.
            Assert.Equal(data, UtilityManager.HexToByte(UtilityManager.ByteArrayToHex(data, false)));
            Assert.Equal(data, UtilityManager.HexToByte(UtilityManager.ByteArrayToHex(data, true)));
        }

        [Theory]
        [InlineData("7E 0G")]
        [InlineData("7E01A0")]
        public void TextThatIsNotHexThrows(string text)
        {
            // G is not a hex digit, and an unseparated run forms one six-character token, which
            // HexToByte refuses by its length.
            Assert.ThrowsAny<FormatException>(() => UtilityManager.HexToByte(text));
        }

        [Fact]
        public void IniReadsEmptyForWhatIsMissingAndTheValueThatWasSet()
        {
            // A GUID name gives each run its own file. The file does not exist before the first
            // read, which must return "" rather than throw.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            IniUtility ini = new IniUtility(path);

            try
            {
                Assert.Equal("", ini.GetIniValue("CALRIVIOConfig", "UDPAddress"));

                // These calls append [Other], then a new [CALRIVIOConfig] section, insert UDPPort
                // at that section's end and then rewrite that line to 5001. The same key under
                // [Other] stays separate.
                ini.SetIniValue("Other", "UDPPort", "1");
                ini.SetIniValue("CALRIVIOConfig", "UDPAddress", "127.0.0.1");
                ini.SetIniValue("CALRIVIOConfig", "UDPPort", "5000");
                ini.SetIniValue("CALRIVIOConfig", "UDPPort", "5001");

                Assert.Equal("127.0.0.1", ini.GetIniValue("CALRIVIOConfig", "UDPAddress"));
                Assert.Equal("5001", ini.GetIniValue("CALRIVIOConfig", "UDPPort"));
                Assert.Equal("1", ini.GetIniValue("Other", "UDPPort"));
                Assert.Equal("", ini.GetIniValue("Other", "UDPAddress"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FileNameSizeAndTwoBytesForTheDownloadWindow()
        {
            Assert.Equal("fw.dsp1", UtilityManager.SplitFileName(@"C:\firmware\fw.dsp1"));
            Assert.Equal("512 bytes", UtilityManager.GetFileSize(512));
            // 2048 / 1024 is 2, and the format 0.## drops the empty decimals; 1536 × 1024 bytes is
            // 1.5 MB.
            Assert.Equal("2 KB", UtilityManager.GetFileSize(2048));
            Assert.Equal("1.5 MB", UtilityManager.GetFileSize(1536 * 1024));
            Assert.Equal(new byte[] { 0x12, 0x34 }, UtilityManager.TwoByteToByteArray((ushort)0x1234));
        }
    }
}

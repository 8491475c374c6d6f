/*
 * Checks the network-data converter in both directions for each supported type, and its errors for
 * unsupported ones. It also checks that a project file written through the encryptor stream reads
 * back unchanged, both through the decryptor stream and through a separately built decryptor.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using AlmeTro.Infrastructure.Enums;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Infrastructure.XmlSerializer;
using Xunit;

namespace AlmeTro.Tests
{
    public class InfrastructureTests
    {
        /// <summary>
        /// Values arrive as double because attribute arguments cannot be decimal, and are cast to
        /// decimal. Each result is 4 little-endian bytes whatever the type's width; for example,
        /// WORD 40000 = 0x9C40 gives 40 9C 00 00.
        /// </summary>
        [Theory]
        [InlineData(DataType.type_SINT, -5, "7A000000")]
        [InlineData(DataType.type_INT, -2, "FEFF0000")]
        [InlineData(DataType.type_UDINT, 4000000000, "00286BEE")]
        [InlineData(DataType.type_REAL, 1.5, "0000C03F")]
        [InlineData(DataType.type_BYTE, 200, "C8000000")]      // the EVDR parameters are bytes and words
        [InlineData(DataType.type_WORD, 40000, "409C0000")]
        public void DataConverterConvertsBothWays(DataType type, double value, string hex)
        {
            byte[] data = DataConverter.ConvertToNetworkData(type, (decimal)value);

            Assert.Equal(hex, BitConverter.ToString(data).Replace("-", ""));
            Assert.Equal((decimal)value, DataConverter.ConvertFromNetworkData(type, data));
        }

        [Fact]
        public void DataConverterRejectsUnsupportedTypes()
        {
            var from = Assert.Throws<ArgumentException>(() => DataConverter.ConvertFromNetworkData(DataType.type_STRING, new byte[4]));
            var to = Assert.Throws<ArgumentException>(() => DataConverter.ConvertToNetworkData(DataType.type_LONG, 1));

            Assert.StartsWith("The data type cannot be converted from network data.", from.Message);
            Assert.StartsWith("The data type cannot be converted to network data.", to.Message);
            // Both methods name the offending argument dataType.
            Assert.Equal("dataType", from.ParamName);
        }

        [Fact]
        public void ProjectFileRoundTripsEncryptedWithTheConfiguredKey()
        {
            const string text = "<ProjectData><General ModuleType=\"ECU\" /></ProjectData>";
            string path = Path.GetTempFileName();
            try
            {
                using (var writer = new StreamWriter(ProjectData.GetEncryptorStream(path)))
                    writer.Write(text);
                // The written file must not show the plain text.
                Assert.DoesNotContain("ProjectData", File.ReadAllText(path));

                using (var reader = new StreamReader(ProjectData.GetDecryptorStream(path)))
                    Assert.Equal(text, reader.ReadToEnd());

                // The key is ProjectFileKey from the tests' App.config, not the source's placeholder.
                byte[] key = new UnicodeEncoding().GetBytes("AlmeTroTestKey16");
                // A decryptor built here from the UTF-16 bytes of the key string (32 bytes) and an
                // IV of 16 zero bytes must read the same text. This pins the file format
                // independently of GetDecryptorStream.
                using (var aes = new RijndaelManaged())
                using (var reader = new StreamReader(new CryptoStream(File.OpenRead(path), aes.CreateDecryptor(key, new byte[16]), CryptoStreamMode.Read)))
                    Assert.Equal(text, reader.ReadToEnd());
            }
            finally
            {
                // Runs even when an assertion fails, so the temp file is always removed.
                File.Delete(path);
            }
        }
    }
}

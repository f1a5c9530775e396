using IxbeMex.Helpers;
using System;
using System.IO;
using System.Text;
using Xunit;

namespace IxbeMex.Tests
{
    public class HashTests
    {
        [Theory]
        [InlineData(typeof(Hash_MD5), "25F9E794323B453885F5181F1B624D0B")]
        [InlineData(typeof(Hash_SHA1), "F7C3BC1D808E04732ADF679965CCC34CA7AE3441")]
        [InlineData(typeof(Hash_SHA256), "15E2B0D3C33891EBB0F1EF609EC419420C20E320CE94C65FBC8C3312448EB225")]
        [InlineData(typeof(Hash_SHA512), "D9E6762DD1C8EAF6D61B3C6192FC408D4D6D5F1176D0C29169BC24E71C3F274AD27FCD5811B313D681F7E55EC02D73D499C95455B6B5BB503ACF574FBA8FFE85")]
        [InlineData(typeof(Hash_Crc16), "BB3D")]
        [InlineData(typeof(Hash_Crc16_CCIT), "29B1")]
        [InlineData(typeof(Hash_Crc32), "CBF43926")]
        [InlineData(typeof(Hash_Adler32), "091E01DE")]
        public void Checksums_of_bytes_text_and_files_agree_with_the_standard_values(Type type, string expected)
        {
            dynamic hash = Activator.CreateInstance(type);
            string file = Path.Combine(TestApp.Root, Guid.NewGuid().ToString("N"));
            byte[] big = new byte[10000];
            new Random(3).NextBytes(big);
            File.WriteAllBytes(file, big);

            Assert.Equal(expected, (string)hash.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
            Assert.Equal(expected, (string)hash.ComputeChecksum("123456789"));
            Assert.Equal((string)hash.ComputeChecksum(big), (string)hash.ComputeFileChecksum(file));
            Assert.Equal(new string('F', expected.Length), (string)hash.ComputeFileChecksum(file + ".chybi"));
            Assert.Equal(new string('F', expected.Length), (string)hash.EmptyHash());
        }
    }
}

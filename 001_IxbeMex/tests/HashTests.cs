/*
 * Checksum tests. Each class must give the expected string for the ASCII bytes of "123456789", and
 * the same result for bytes, text and files. A missing file or EmptyHash must give all F's. A
 * slice of an array must sum like the slice alone. Building an instance with other parameters must
 * not change instances that already exist.
 */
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
        [InlineData(typeof(Hash_Crc16_CCITT), "29B1")]
        [InlineData(typeof(Hash_Crc32), "CBF43926")]
        [InlineData(typeof(Hash_Adler32), "091E01DE")]
        public void Checksums_of_bytes_text_and_files_agree_with_the_standard_values(Type type, string expected)
        {
            // dynamic lets one theory call same-named methods on unrelated types. A missing member
            // would fail only at run time.
            dynamic hash = Activator.CreateInstance(type);
            string file = Path.Combine(TestApp.Root, Guid.NewGuid().ToString("N"));
            byte[] big = new byte[10000];
            // Seed 3 makes the 10000 bytes repeatable. For the CRC-16/CCITT class, which reads
            // 4096 bytes at a time, the file is summed in three chunks of 4096, 4096 and 1808.
            new Random(3).NextBytes(big);
            File.WriteAllBytes(file, big);

            Assert.Equal(expected, (string)hash.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
            Assert.Equal(expected, (string)hash.ComputeChecksum("123456789"));
            Assert.Equal((string)hash.ComputeChecksum(big), (string)hash.ComputeFileChecksum(file));
            // The running test program is open for execution, so it can only be opened for reading.
            Assert.Equal((string)hash.ComputeChecksum(File.ReadAllBytes(Environment.ProcessPath)), (string)hash.ComputeFileChecksum(Environment.ProcessPath));
            // A path that does not exist must yield as many F's as the expected value has digits,
            // for example four for a 16-bit checksum.
            Assert.Equal(new string('F', expected.Length), (string)hash.ComputeFileChecksum(file + ".chybi"));
            Assert.Equal(new string('F', expected.Length), (string)hash.EmptyHash());
        }

        [Fact]
        public void A_part_of_an_array_sums_as_the_part_alone_and_another_polynomial_leaves_other_objects_alone()
        {
            byte[] part = Encoding.ASCII.GetBytes("xx123yy");
            // Bytes 2 to 4 of "xx123yy" are "123". Each call passes the class's own start value,
            // such as 0xFFFF for CRC-16/CCITT.
            Assert.Equal(new Hash_Crc32().ComputeChecksum("123"), new Hash_Crc32().ComputeChecksum(part, 2, 3, 0xFFFFFFFF).ToString("X8"));
            Assert.Equal(new Hash_Crc16().ComputeChecksum("123"), new Hash_Crc16().ComputeChecksum(part, 2, 3, 0).ToString("X4"));
            Assert.Equal(new Hash_Crc16_CCITT().ComputeChecksum("123"), new Hash_Crc16_CCITT().ComputeChecksum(part, 2, 3, 0xFFFF).ToString("X4"));
            Assert.Equal(new Hash_Adler32().ComputeChecksum("123"), new Hash_Adler32().ComputeChecksum(part, 2, 3, 1).ToString("X8"));

            var crc16 = new Hash_Crc16();
            var ccitt = new Hash_Crc16_CCITT();
            var crc32 = new Hash_Crc32();
            // These objects with other parameters are created after the first three and before
            // they are used. Any change to shared state would therefore show up as a wrong result
            // below.
            _ = new Hash_Crc16(0x8408, 0);
            _ = new Hash_Crc16_CCITT(0x8005, 0xFFFF);
            _ = new Hash_Crc32(0x82F63B78, 0xFFFFFFFF);
            Assert.Equal("BB3D", crc16.ComputeChecksum("123456789"));
            Assert.Equal("29B1", ccitt.ComputeChecksum("123456789"));
            Assert.Equal("CBF43926", crc32.ComputeChecksum("123456789"));
        }
    }
}

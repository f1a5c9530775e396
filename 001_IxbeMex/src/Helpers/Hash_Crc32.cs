/*
 * Computes a reflected, table-driven 32-bit CRC with polynomial 0xEDB88320 and initial value
 * 0xFFFFFFFF, inverting the register at the end and formatting it as eight uppercase hex digits.
 * The constructor fills the 256-entry table before use. Unlike the 16-bit classes, the chunk
 * overload returns the inverted (finished) value, so ComputeFileChecksum inverts it back before
 * passing it into the next 4096-byte block. This keeps the result equal to a single pass over the
 * whole file.
 */
using System.IO;
using System.Text;

namespace IxbeMex.Helpers
{
    public class Hash_Crc32
    {
        #region Constants

        private const int HashSize = 32;

        #endregion
        #region Constructor

        /// <summary>
        /// Keeps the defaults: polynomial 0xEDB88320 and initial value 0xFFFFFFFF.
        /// </summary>
        public Hash_Crc32()
        {
            ComputeTable();
        }

        /// <summary>
        /// Each instance builds its own table from the given polynomial.
        /// </summary>
        public Hash_Crc32(uint polynomial, uint initialvalue)
        {
            // The fields are set before ComputeTable, which reads polynomial.
            this.polynomial = polynomial;
            this.initialvalue = initialvalue;
            ComputeTable();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returning empty hash
        /// </summary>
        /// <returns></returns>
        public string EmptyHash()
        {
            string hash = "";
            // HashSize 32 gives 32 / 4 = 8 digits, so this returns "FFFFFFFF".
            for (int i = 0; i < HashSize / 4; i++)
                hash += "F";

            return hash;
        }

        /// <summary>
        /// Compute chunk checksum
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="index">Index for byte array</param>
        /// <param name="length">Number of bytes to calculate</param>
        /// <param name="initialvalue">Initial value for checksum</param>
        /// <returns></returns>
        public uint ComputeChecksum(byte[] bytes, int index, int length, uint initialvalue)
        {
            // The caller passes a raw register value and gets back an inverted one; to continue
            // over the next chunk, the result must be inverted again before it is passed in.
            uint crc = initialvalue;
            for (int i = index; i < index + length; ++i)
            {
                // In C#, & binds tighter than ^, so this is (crc & 0xff) ^ bytes[i]: the low byte
                // of the register combined with the input byte.
                byte pos = (byte)(crc & 0xff ^ bytes[i]);
                crc = ((crc >> 8) & 0x00ffffff) ^ (table[pos]);
            }
            return ~crc;
        }

        /// <summary>
        /// Compute bytes checksum
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public string ComputeChecksum(byte[] bytes)
        {
            // Runs the same loop as the chunk overload and inverts once at the end; e.g. an empty
            // array gives ~0xFFFFFFFF = "00000000" with the defaults.
            uint crc = initialvalue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                byte pos = (byte)(crc & 0xff ^ bytes[i]);
                crc = ((crc >> 8) & 0x00ffffff) ^ (table[pos]);
            }
            crc = ~crc;
            return crc.ToString("X8");
        }

        /// <summary>
        /// Compute text checksum
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public string ComputeChecksum(string text)
        {
            // The text is encoded as UTF-8 before hashing.
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return ComputeChecksum(bytes);
        }

        /// <summary>
        /// Compute text checksum in specified encoding
        /// </summary>
        /// <param name="text"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public string ComputeChecksum(string text, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(text);
            return ComputeChecksum(bytes);
        }

        /// <summary>
        /// Compute file checksum
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string ComputeFileChecksum(string filename)
        {
            string checksum;

            if (File.Exists(filename))
            {
                int BUFFER_SIZE = 4096;
                byte[] buffer = new byte[BUFFER_SIZE];
                FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                // The register starts at ~initialvalue so that the ~crc passed on the first call
                // restores initialvalue. Each call then returns an inverted value, which the next
                // call inverts back to the raw register.
                uint crc = ~initialvalue;
                int readed;
                while ((readed = stream.Read(buffer, 0, BUFFER_SIZE)) > 0)
                {
                    crc = ComputeChecksum(buffer, 0, readed, ~crc);
                }
                // A zero-length file is reported as "FFFFFFFF". This differs from the "00000000"
                // that ComputeChecksum gives for an empty byte array, and matches the missing-file
                // result.
                if (stream.Length == 0) crc = 0xFFFFFFFF;
                stream.Close();
                checksum = crc.ToString("X8");
            }
            else
            {
                checksum = EmptyHash();
            }

            return checksum;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Build CRC lookup table
        /// </summary>
        private void ComputeTable()
        {
            uint crcSum = 0;

            // Entry i is the CRC of byte i worked low bit first. For example, i = 1 gives
            // 0xEDB88320 after the first bit and 0x77073096 after all eight.
            for (uint i = 0; i < table.Length; ++i)
            {
                crcSum = i;
                // Each of the eight passes consumes one bit, shifting right and XORing in the
                // polynomial when the bit shifted out was 1.
                for (byte j = 8; j > 0; j--)
                {
                    if ((crcSum & 1) == 1)
                        crcSum = ((crcSum >> 1) ^ polynomial);
                    else
                        crcSum >>= 1;
                }
                table[i] = crcSum;
            }
        }

        #endregion
        #region Fields

        //0xEDB88320
        //Binary Prvek Dexadecimal
        //1110 1101 1011 1000 1000 0011 0010 0000 EDB88320
        //Polynom (reversed) = 32 + 26 + 23 + 22 + 16 + 12 + 11 + 10 + 8 + 7 + 5 + 4 + 2 + 1 + 0
        //2^32 + 2^26 + 2^23 + 2^22 + 2^16 + 2^12 + 2^11 + 2^10 + 2^8 + 2^7 + 2^5 + 2^4 + 2^2 + 2^1 + 2^0 
        private uint polynomial = 0xedb88320;
        /// <summary>
        /// Inverted at the end of each checksum, so the default 0xFFFFFFFF is the common CRC-32
        /// start-and-finish-with-inversion form.
        /// </summary>
        private uint initialvalue = 0xFFFFFFFF;

        /// <summary>
        /// Has one 32-bit entry for each byte value, indexed by the byte computed in the checksum
        /// loops.
        /// </summary>
        private readonly uint[] table = new uint[256];

        #endregion
    }
}

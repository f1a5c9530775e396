/*
 * Computes a table-driven, most-significant-bit-first 16-bit CRC, by default with polynomial
 * 0x1021 and an initial value of 0xFFFF, formatted as four uppercase hex digits. The constructor
 * fills the lookup table before any checksum is taken. As in the reflected CRC-16 class, the chunk
 * overload returns the raw register, so ComputeFileChecksum can pass each block's result into the
 * next 4096-byte block. No final XOR is applied anywhere.
 */
using System.IO;
using System.Text;

namespace IxbeMex.Helpers
{
    public class Hash_Crc16_CCITT
    {
        #region Constants

        private const int HashSize = 16;

        #endregion
        #region Constructor

        /// <summary>
        /// Keeps the field defaults: polynomial 0x1021 and initial value 0xFFFF.
        /// </summary>
        public Hash_Crc16_CCITT()
        {
            ComputeTable();
        }

        /// <summary>
        /// Each instance builds its own table from the given polynomial.
        /// </summary>
        public Hash_Crc16_CCITT(ushort polynomial, ushort initialvalue)
        {
            // The fields are set before ComputeTable because the table is built from polynomial.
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
            // HashSize 16 gives 16 / 4 = 4 digits, so this returns "FFFF".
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
        public ushort ComputeChecksum(byte[] bytes, int index, int length, ushort initialvalue)
        {
            // The raw register is returned, so it can be passed back as initialvalue to continue
            // over the next chunk.
            ushort crc = initialvalue;
            for (int i = index; i < index + length; ++i)
            {
                // MSB-first step: the register's high byte XOR the input byte picks the table
                // entry.
                byte pos = (byte)((crc >> 8) ^ bytes[i]);
                // The shift left by 8 can carry bits past 16; the ushort cast drops them, keeping
                // the register at 16 bits.
                crc = (ushort)((crc << 8) ^ (table[pos]));
            }
            return crc;
        }

        /// <summary>
        /// Compute bytes checksum
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public string ComputeChecksum(byte[] bytes)
        {
            // This is the same loop as the chunk overload over the whole array; an empty array
            // returns the initial value, which is "FFFF" by default.
            ushort crc = initialvalue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                byte pos = (byte)((crc >> 8) ^ bytes[i]);
                crc = (ushort)((crc << 8) ^ (table[pos]));

            }
            return crc.ToString("X4");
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
                // The register starts at the instance's initial value and is threaded through each
                // block read.
                ushort crc = initialvalue;
                int readed;
                while ((readed = stream.Read(buffer, 0, BUFFER_SIZE)) > 0)
                {
                    crc = ComputeChecksum(buffer, 0, readed, crc);
                }
                // A zero-length file is forced to 0xFFFF; with the default initial value this
                // equals what hashing an empty array would already give.
                if (stream.Length == 0) crc = 0xFFFF;
                stream.Close();
                checksum = crc.ToString("X4");
            }
            else
            {
                // A missing file also returns "FFFF", matching the empty-file result.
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
            ushort crcSum;
            ushort byteCheckSum;

            // Entry i is the CRC of byte i fed most-significant bit first. For example, i = 1
            // starts as 0x0100 and reaches the 0x8000 test bit only on the eighth pass, so
            // table[1] = 0x1021.
            for (ushort i = 0; i < table.Length; ++i)
            {
                crcSum = 0;
                // Shifting i left by 8 places the byte in the top half of the 16-bit value;
                // because i is below 256, nothing is lost.
                byteCheckSum = (ushort)(i << 8);

                for (byte j = 0; j < 8; ++j)
                {
                    // Mask 0x8000 tests the top bit because this variant processes bits from the
                    // most significant end.
                    if (((crcSum ^ byteCheckSum) & 0x8000) != 0)
                    {
                        crcSum = (ushort)((crcSum << 1) ^ polynomial);
                    }
                    else
                    {
                        crcSum <<= 1;
                    }
                    byteCheckSum <<= 1;
                }
                table[i] = crcSum;
            }
        }

        #endregion
        #region Fields

        /// <summary>
        /// CRC16-CCITT
        /// </summary>
        //0x1021
        //Binary Prvek Dexadecimal
        //0001 0000 0010 0001 1021
        //Polynom = 16 + 12 + 5 + 0
        //16 + 12 + 5 + 0 = 2^16 + 2^12 + 2^5 + 2^0 
        private ushort polynomial = 0x1021;
        /// <summary>
        /// Used as the starting register for every whole-input checksum, unless the two-argument
        /// constructor replaces it.
        /// </summary>
        private ushort initialvalue = 0xFFFF;

        /// <summary>
        /// Holds one 16-bit entry per possible byte value.
        /// </summary>
        private readonly ushort[] table = new ushort[256];

        #endregion
    }

}

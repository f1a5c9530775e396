/*
 * Computes a table-driven, reflected (least-significant-bit-first) 16-bit CRC over bytes, text or
 * files, formatted as four uppercase hex digits. The constructor fills a 256-entry lookup table
 * from the polynomial before any checksum is taken. The chunk overload returns the raw register
 * without any final transform, so its result can be fed back as the initial value for the next
 * chunk; ComputeFileChecksum relies on this to process a file in 4096-byte blocks. Missing and
 * empty files both report "FFFF".
 */
using System.IO;
using System.Text;

namespace IxbeMex.Helpers
{
    public class Hash_Crc16
    {
        #region Constructor

        /// <summary>
        /// Uses the field defaults: polynomial 0xA001 and an initial value of 0.
        /// </summary>
        public Hash_Crc16()
        {
            ComputeTable();
        }

        /// <summary>
        /// Each instance builds its own table from the given polynomial.
        /// </summary>
        public Hash_Crc16(ushort polynomial, ushort initialvalue)
        {
            // Both fields are assigned before ComputeTable, which reads polynomial; swapping the
            // order would build the table from the default polynomial.
            this.polynomial = polynomial;
            this.initialvalue = initialvalue;
            ComputeTable();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returning empty hash
        /// </summary>
        /// <returns></returns>
        public string EmptyHash()
        {
            string hash = "";
            // HashSize 16 / 4 gives four hex digits, so this returns "FFFF".
            for (int i = 0; i < HashSize / 4; i++)
                hash += "F";

            return hash;
        }

        /// <summary>
        /// Compute record checksum
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="index">Index for byte array</param>
        /// <param name="length">Number of bytes to calculate</param>
        /// <param name="initialvalue">Initial value for checksum</param>
        /// <returns></returns>
        public ushort ComputeChecksum(byte[] bytes, int index, int length, ushort initialvalue)
        {
            // Returns the raw register, so chaining works: feeding the result for bytes A back in
            // as initialvalue for bytes B gives the same value as one pass over A followed by B.
            ushort crc = initialvalue;
            for (int i = index; i < index + length; ++i)
            {
                // Reflected step: the low byte of the register XOR the input byte selects the
                // table entry, and the register is shifted right by 8 before the XOR.
                byte pos = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ (table[pos]));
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
            // Runs the same loop as the chunk overload over the whole array, starting from the
            // instance's initial value; e.g. an empty array with the default initial value 0 gives
            // "0000".
            ushort crc = initialvalue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                byte pos = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ (table[pos]));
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
            // The text is encoded as UTF-8 before hashing, so the same string in another encoding
            // can give a different checksum.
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

                // The register is carried across blocks and no final transform is applied, so the
                // result equals ComputeChecksum over the whole file's bytes.
                ushort crc = initialvalue;

                int readed;

                while ((readed = stream.Read(buffer, 0, BUFFER_SIZE)) > 0)
                {
                    crc = ComputeChecksum(buffer, 0, readed, crc);
                }
                // A zero-length file is forced to 0xFFFF regardless of the initial value; without
                // this, the default initial value 0 would give "0000".
                if (stream.Length == 0) crc = 0xFFFF;
                stream.Close();
                checksum = crc.ToString("X4");
            }
            else
            {
                // A missing file yields the same "FFFF" as an empty one, so the two cannot be told
                // apart from the result.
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

            // Entry i is the CRC of the single byte i, worked bit by bit from the lowest bit up.
            // For example, i = 1 turns the register into 0xA001, then 0xF001, 0xD801, 0xCC01,
            // 0xC601, 0xC301, 0xC181 and finally 0xC0C1.
            for (ushort i = 0; i < table.Length; ++i)
            {
                crcSum = 0;
                byteCheckSum = i;

                for (byte j = 0; j < 8; ++j)
                {
                    // Because crcSum starts at 0, testing the low bit of crcSum XOR byteCheckSum
                    // feeds the data bits into the register one at a time.
                    if (((crcSum ^ byteCheckSum) & 0x0001) != 0)
                    {
                        crcSum = (ushort)((crcSum >> 1) ^ polynomial);
                    }
                    else
                    {
                        crcSum >>= 1;
                    }
                    byteCheckSum >>= 1;
                }
                table[i] = crcSum;
            }
        }

        #endregion
        #region Constants

        /// <summary>
        /// Used only by EmptyHash to decide how many "F" digits to return.
        /// </summary>
        private const int HashSize = 16;
        //0xA001
        //Binary Prvek Dexadecimal
        //1010 0000 0000 0001 A001
        //Polynom = 16 + 15 + 2 + 1
        //16 + 15 + 2 + 1 = 2^16 + 2^15 + 2^2 + 2^0
        private ushort polynomial = 0xa001;

        #endregion
        #region Fields

        /// <summary>
        /// Defaults to 0 unless the two-argument constructor supplies a value.
        /// </summary>
        private ushort initialvalue;

        /// <summary>
        /// Indexed by a byte value, so 256 entries cover every possible index.
        /// </summary>
        private readonly ushort[] table = new ushort[256];

        #endregion
    }

}

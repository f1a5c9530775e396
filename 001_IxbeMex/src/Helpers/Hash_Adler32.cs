using System.IO;
using System.Text;

namespace IxbeMex.Helpers
{
    /// <summary>
    /// Class pro výpočet kontrolních součtu CHECKSUM - Adler32
    /// </summary>
    public class Hash_Adler32
    {
        #region Constants

        /// <summary>
        /// 65521 is the largest prime below 2^16, as Adler-32 requires.
        /// </summary>
        private const uint MOD_ADLER = 65521;

        private const int HashSize = 32;

        #endregion
        #region Public Methods

        /// <summary>
        /// Vrací prázdný hash
        /// </summary>
        /// <returns></returns>
        public string EmptyHash()
        {
            string hash = "";
            // 32 / 4 = 8, giving "FFFFFFFF". This is also what an empty file produces.
            for (int i = 0; i < HashSize / 4; i++)
            {
                hash += "F";
            }
            return hash;
        }

        /// <summary>
        /// Výpočet kontrolního součtu
        /// </summary>
        /// <param name="bytes">Pole bajtů pro výpočet kontrolního součtu</param>
        /// <param name="index">Index pole bajtů, od kterého začít výpočet kontrolního součtu</param>
        /// <param name="length">Délka výpočtu kontrolního součtu</param>
        /// <param name="initialvalue">Vstupní hodnota pro výpočet kontrolního součtu</param>
        /// <returns></returns>
        public uint ComputeChecksum(byte[] bytes, int index, int length, uint initialvalue)
        {
            // initialvalue packs s2 in the high 16 bits and s1 in the low 16 bits. Passing one
            // result back in continues the sum over the next chunk.
            uint s1 = initialvalue & 0xFFFF;
            uint s2 = (initialvalue >> 16) & 0xFFFF;
            for (int i = index; i < index + length; i++)
            {
                s1 = (s1 + bytes[i]) % MOD_ADLER;
                s2 = (s2 + s1) % MOD_ADLER;
            }
            // s1 is below 65521, so + gives the same result as |.
            return (s2 << 16) + s1;
        }

        /// <summary>
        /// Výpočet kontrolního součtu
        /// </summary>
        /// <param name="bytes">Pole bajtů pro výpočet kontrolního součtu</param>
        /// <returns></returns>
        public string ComputeChecksum(byte[] bytes)
        {
            // Adler-32 starts s1 at 1. For "a" (97), s1 = 98 and s2 = 98, giving "00620062".
            uint s1 = 1;
            uint s2 = 0;

            for (int n = 0; n < bytes.Length; n++)
            {
                s1 = (s1 + bytes[n]) % MOD_ADLER;
                s2 = (s2 + s1) % MOD_ADLER;
            }
            uint checksum = (s2 << 16) | s1;
            return checksum.ToString("X8");
        }

        /// <summary>
        /// Výpočet kontrolního součtu
        /// </summary>
        /// <param name="text">Text pro výpočet kontrolního součtu</param>
        /// <returns></returns>
        public string ComputeChecksum(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return ComputeChecksum(bytes);
        }

        /// <summary>
        /// Výpočet kontrolního součtu
        /// </summary>
        /// <param name="text">Text pro výpočet kontrolního součtu</param>
        /// <param name="encoding">Endoding textu pro převod na pole bajtů</param>
        /// <returns></returns>
        public string ComputeChecksum(string text, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(text);
            return ComputeChecksum(bytes);
        }

        /// <summary>
        /// Výpočet kontrolního součtu ze souboru
        /// </summary>
        /// <param name="filename">Cesta souboru</param>
        /// <returns></returns>
        public string ComputeFileChecksum(string filename)
        {
            string checksum;

            if (File.Exists(filename))
            {
                int BUFFER_SIZE = 4096;

                byte[] buffer = new byte[BUFFER_SIZE];

                FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);

                uint s = 1;

                int readed;

                while ((readed = stream.Read(buffer, 0, BUFFER_SIZE)) > 0)
                {
                    s = ComputeChecksum(buffer, 0, readed, s);
                }
                // An empty file reports FFFFFFFF rather than the 00000001 the loop would give, so
                // it matches a missing file's EmptyHash.
                if (stream.Length == 0) s = 0xFFFFFFFF;
                stream.Close();
                checksum = s.ToString("X8");
            }
            else
            {
                checksum = EmptyHash();
            }

            return checksum;
        }

        #endregion
    }
}

using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IxbeMex.Helpers
{
    /// <summary>
    /// MD5 hashing
    /// </summary>
    public class Hash_MD5
    {
        #region Constructor

        /// <summary>
        /// MD5 hashing
        /// </summary>
        public Hash_MD5()
        {
            // One algorithm instance serves every call on this object. HashAlgorithm must not be
            // used from several threads at once.
            md5 = MD5.Create();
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
            // MD5 has 128 bits, and 128 / 4 = 32 "F"s, the same length as a real digest. Only a
            // missing file returns it; an empty file gets the real digest.
            for (int i = 0; i < (md5.HashSize / 4); i++)
                hash += "F";

            return hash;
        }

        /// <summary>
        /// Compute checksum for byte array
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public string ComputeChecksum(byte[] bytes)
        {
            // The digest is written as uppercase hex without dashes, 32 characters.
            string checksum = System.BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", string.Empty);
            checksum = checksum.ToUpper();
            return checksum;
        }

        /// <summary>
        /// Compute checksum for string
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public string ComputeChecksum(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return ComputeChecksum(bytes);
        }

        /// <summary>
        /// Compute checksum for string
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
        /// Compute checksum for file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string ComputeFileChecksum(string filename)
        {
            string checksum;
            if (File.Exists(filename))
            {
                // The whole file is streamed into the digest rather than loaded into memory.
                var stream = File.OpenRead(filename);
                checksum = System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                checksum = checksum.ToUpper();
                stream.Close();
            }
            else
            {
                checksum = EmptyHash();
            }
            return checksum;
        }

        #endregion
        #region Fields

        private MD5 md5;

        #endregion
    }

}

using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IxbeMex.Helpers
{
    /// <summary>
    /// SHA512 hashing
    /// </summary>
    public class Hash_SHA512
    {
        #region Constructor

        /// <summary>
        /// SHA512 hashing
        /// </summary>
        public Hash_SHA512()
        {
            // One algorithm instance serves every call on this object. HashAlgorithm must not be
            // used from several threads at once.
            sha512 = SHA512.Create();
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
            // SHA-512 has 512 bits, and 512 / 4 = 128 "F"s, the same length as a real digest. Only
            // a missing file returns it; an empty file gets the real digest.
            for (int i = 0; i < (sha512.HashSize / 4); i++)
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
            // The digest is written as uppercase hex without dashes, 128 characters.
            string checksum = System.BitConverter.ToString(sha512.ComputeHash(bytes)).Replace("-", string.Empty);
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
                checksum = System.BitConverter.ToString(sha512.ComputeHash(stream)).Replace("-", string.Empty);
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

        private SHA512 sha512;

        #endregion
    }

}

using System;
using System.IO;
using System.Security.Cryptography;

namespace Torritix.Obviria.Verification
{
    /// <summary>
    /// Provides a method to generate the hash algorithm and verfiy a file hash value
    /// </summary>
    /// <typeparam name="T"><see cref="HashAlgorithm"/> class that implements hash algorithm</typeparam>
    internal static class HashProvider<T>
        where T : HashAlgorithm, new()
    {
        /// <summary>
        /// Gets the hash string of the file
        /// </summary>
        /// <param name="path">A file to perform the hash</param>
        /// <returns>The hash value string</returns>
        private static string GetHashString(string path)
        {
            using (StreamReader reader = new StreamReader(path))
            {
                using (T hashAlgorithm = new T())
                {
                    // Hashing reads raw bytes from the reader's BaseStream, so no text decoding is
                    // involved. The output is uppercase hex with the dashes removed: bytes 0x0A,
                    // 0xFF give "0A-FF", then "0AFF".
                    return BitConverter.ToString(hashAlgorithm.ComputeHash(reader.BaseStream)).Replace("-", "");
                }
            }
        }

        /// <summary>
        /// Verifies the specified file with the hash value
        /// </summary>
        /// <param name="expected">The hash value to be match</param>
        /// <param name="path">The path of the file</param>
        /// <returns><c>true</c> if the hash value matches the file hash value. Otherwise <c>false</c></returns>
        internal static bool Verify(string expected, string path)
        {
            string computed = GetHashString(path);
            // Case-insensitive, so an expected value in lowercase hex still matches the uppercase
            // output.
            return String.Equals(expected, computed, StringComparison.OrdinalIgnoreCase);
        }
    }
}

/*
 * Reads and writes .dpx files whose content is UTF-8 text encrypted with Crypt. Save appends a
 * zero byte to the text, encrypts it with the secret from GetSecurityData, and writes the bytes to
 * a validated path. Load validates the existing path, decrypts with the same secret and strips
 * trailing zero characters. Both methods log and return false instead of throwing, and Load leaves
 * content null on failure.
 */
using System;
using System.IO;
using System.Text;
using Torritix.Obviria.Logger;
using LorveVan;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    internal sealed class DpxFile : IDpxFile
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DpxFile));

        private static readonly IPathValidator _PathValidator = new PathValidator();
        private const string DPX_EXTENSION = ".dpx";

        /// <summary>
        /// Load plain data from specified file
        /// </summary>
        /// <param name="file">the file to be read</param>
        /// <param name="content">the plain text read from file</param>
        /// <returns>true: successful, false: otherwise</returns>
        public bool Load(string file, out string content)
        {
            content = null;

            // The suffix check is case-sensitive, so a name ending in .DPX is refused.
            if (String.IsNullOrEmpty(file) || !file.EndsWith(DPX_EXTENSION))
            {
                _Logger.Warn($"Load: Invalid input file path {file}");
                return false;
            }

            try
            {
                if (!_PathValidator.ValidateExistedFilePath(file, out string validPath, true))
                {
                    _Logger.Warn($"Load: File {file} is not valid");
                    return false;
                }

                /// Read file to get the encrypted data
                byte[] encryptedData = File.ReadAllBytes(validPath);
                // The decrypted bytes are written back into the same variable, and they still
                // carry the zero byte that Save appended plus any zero padding that Crypt added.
                if (!Crypt.DecryptData(encryptedData, GetSecurityData(), out encryptedData))
                {
                    _Logger.Error($"Load: {file} cannot be decrypted.");
                    return false;
                }

                content = Encoding.UTF8.GetString(encryptedData);
                // Trimming every trailing NUL removes both the terminator and the padding. For
                // example, abc is saved as 4 bytes and decrypts to 16 bytes (abc plus 13 NULs),
                // which trims back to abc. Text that itself ended in NUL characters loses them as
                // well.
                content = content.TrimEnd('\0');
            }
            catch (Exception e)
            {
                _Logger.Error($"Load: Failed to read {file}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save the data to specified file
        /// </summary>
        /// <param name="file">the file to be written</param>
        /// <param name="content">the plain text to be saved</param>
        /// <returns>true: successful, false: otherwise</returns>
        public bool Save(string file, string content)
        {
            if (String.IsNullOrEmpty(file) || !file.EndsWith(DPX_EXTENSION))
            {
                _Logger.Warn($"Save: Invalid output file path {file}");
                return false;
            }

            if (String.IsNullOrEmpty(content))
            {
                _Logger.Warn($"Save: Empty content for output file path {file}");
                return false;
            }

            try
            {
                /// Encrypt data before saved
                byte[] plainData = Encoding.UTF8.GetBytes(content);
                // The extra zero byte guarantees that the plaintext ends in NUL, which Load trims.
                // It also changes the length, so text of exactly 16 UTF-8 bytes becomes 17 and is
                // zero-padded to 32.
                Array.Resize<byte>(ref plainData, plainData.Length + 1);
                plainData[plainData.Length - 1] = (byte)(0);

                // Encryption runs before the path is validated, so nothing is written to disk when
                // either step fails.
                if (!Crypt.EncryptData(plainData, GetSecurityData(), out byte[] encryptedData))
                {
                    _Logger.Error($"Save: {file} cannot be encrypted.");
                    return false;
                }

                /// Write encrypted data into file
                if (_PathValidator.ValidatePath(file, out string validPath, true))
                {
                    File.WriteAllBytes(validPath, encryptedData);
                }
                else
                {
                    _Logger.Warn($"Save: File {file} is not valid");
                    return false;
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"Save: Failed to read {file}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Generate internal secret array
        /// </summary>
        /// <returns>the 7 bytes array</returns>
        private byte[] GetSecurityData()
        {
            // placeholder secret values
            byte[] data = new byte[7]
            {
                0,
                0,
                0,
                0,
                0,
                0,
                0
            };

            /// Generate internal secret array
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte is rotated right by one within 8 bits, decremented, and XORed with 78,
                // and then per-index offsets are added with byte wraparound. The result is never
                // stored, so it is rebuilt on every Load and Save call and must stay identical
                // between them.
                int c = data[i];
                c = ((c << 7) | ((c & 0xFF) >> 1)) & 0xFF;
                c--;
                c ^= 78;
                data[i] = (byte)c;
            }

            data[0] -= 52;
            data[1] += 100;
            data[2] += 119;
            data[3] += 47;
            data[4] += 143;
            data[5] += 82;
            data[6] += 71;

            return data;
        }
    }
} // RalveZa.Plugin.AppPerformance.Utility

/*
 * Encrypts and decrypts byte arrays with AES in CBC mode, using a key derived from a
 * caller-supplied secret. Both methods hash the secret with SHA-256 through ConvertToHashKey,
 * which yields the 32-byte key that AES-256 needs. Both also use an IV of zero bytes sized to the
 * block, so the same secret and input give the same output each time. Invalid input and errors
 * raised while writing to the crypto stream are logged and reported as false, with a null out
 * value.
 */
using System.Security.Cryptography;
using System.IO;
using System;
using Torritix.Obviria.Logger;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    public class Crypt
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Crypt));

        /// <summary>
        /// Encrypt data using AES-256
        /// </summary>
        /// <param name="plainData">original plain data</param>
        /// <param name="secretKey">secret key</param>
        /// <param name="cipherData">encrypted data</param>
        /// <returns>true: encrypted, false: otherwise</returns>
        public static bool EncryptData(byte[] plainData, byte[] secretKey, out byte[] cipherData)
        {
            bool ret = false;
            cipherData = null;

            // Null or empty data and null or empty secrets are refused before any crypto object is
            // created.
            if (plainData == null || plainData.Length == 0 || secretKey == null || secretKey.Length == 0)
            {
                _Logger.Error("EncryptData: Invalid parameter");
                return ret;
            }

            /// AES algorithm to encrypt
            using (Aes cryptAlg = Aes.Create())
            {
                cryptAlg.Key = ConvertToHashKey(secretKey);
                cryptAlg.IV = new byte[cryptAlg.BlockSize / 8];
                cryptAlg.Mode = CipherMode.CBC;
                // Zero padding is chosen only when the data does not fill whole blocks. With a
                // 128-bit block, 20 bytes (160 bits) get Zeros and grow to 32 bytes, while 32
                // bytes get None and stay 32. Zero padding adds no length marker, so decryption
                // cannot tell padding from real trailing zero bytes.
                cryptAlg.Padding = plainData.Length * 8 % cryptAlg.BlockSize == 0 ?
                                   PaddingMode.None : PaddingMode.Zeros;

                /// Encrypt data
                using (MemoryStream memData = new MemoryStream())
                {
                    using (CryptoStream cryptData = new CryptoStream(memData, cryptAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        try
                        {
                            cryptData.Write(plainData, 0, plainData.Length);
                            // FlushFinalBlock writes the last, padded block into memData, so
                            // calling ToArray before it would miss that block.
                            cryptData.FlushFinalBlock();
                            cipherData = memData.ToArray();

                            ret = true;
                        }
                        catch (Exception e)
                        {
                            _Logger.Error("EncryptData: Failed to encrypt data", e);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Decrypt data using AES-256
        /// </summary>
        /// <param name="cipherData">encrypted data</param>
        /// <param name="secretKey">secret key</param>
        /// <param name="plainData">decrypted data</param>
        /// <returns>true: decrypted, false: otherwise</returns>
        public static bool DecryptData(byte[] cipherData, byte[] secretKey, out byte[] plainData)
        {
            bool ret = false;
            plainData = null;

            if (cipherData == null || cipherData.Length == 0 || secretKey == null || secretKey.Length == 0)
            {
                _Logger.Error("DecryptData: Invalid parameter");
                return ret;
            }

            /// AES algorithm to decrypt
            using (Aes cryptAlg = Aes.Create())
            {
                cryptAlg.Key = ConvertToHashKey(secretKey);
                cryptAlg.IV = new byte[cryptAlg.BlockSize / 8];
                cryptAlg.Mode = CipherMode.CBC;
                // No padding is removed on decryption, so the result is as long as the ciphertext
                // and keeps any zero bytes that EncryptData added. Ciphertext whose length is not
                // a multiple of the block size fails during the write or flush, and the failure is
                // logged.
                cryptAlg.Padding = PaddingMode.None;

                /// Decrypt data
                using (MemoryStream memData = new MemoryStream())
                {
                    using (CryptoStream cryptData = new CryptoStream(memData, cryptAlg.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        try
                        {
                            cryptData.Write(cipherData, 0, cipherData.Length);
                            cryptData.FlushFinalBlock();
                            plainData = memData.ToArray();

                            ret = true;
                        }
                        catch (Exception e)
                        {
                            _Logger.Error("DecryptData: Failed to decrypt data", e);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Convert input password to hash key using SHA-256
        /// </summary>
        /// <param name="password"></param>
        /// <returns>the hash key data</returns>
        private static byte[] ConvertToHashKey(byte[] password)
        {
            // Returns the 32-byte SHA-256 digest of the secret, or null if hashing throws. Because
            // the digest always matches the AES-256 key size, a non-empty secret of any length can
            // be used.
            byte[] hashKey = null;

            using (SHA256Cng crypt = new SHA256Cng())
            {
                try
                {
                    hashKey = crypt.ComputeHash(password);
                }
                catch(Exception e)
                {
                    _Logger.Error("ConvertToHashKey:  Failed to convert password to hashKey", e);
                }
            }

            return hashKey;
        }
    }
}

using Torritix.Obviria.FrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Text;

namespace Torritix.Obviria.Verification
{
    /// <summary>
    /// Represent the hash Enumerable Type
    /// </summary>
    public enum HashType
    {
        /// <summary>
        /// Hash is MD5
        /// </summary>
        MD5,
        /// <summary>
        /// Hash is SHA1
        /// </summary>
        SHA1,
        /// <summary>
        /// Hash is SHA256
        /// </summary>
        SHA256,
        /// <summary>
        /// Hash is SHA384
        /// </summary>
        SHA384,
        /// <summary>
        /// Hash is SHA512
        /// </summary>
        SHA512
    }

    /// <summary>
    /// Provide a set of methods to evalutes and verify the file authenticity
    /// </summary>
    public static class VerificationProvider
    {
        /// <summary>
        /// List of certificate properties that neceessary to evaluate a file as Torritix trusted
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> attributesTorritixSigned;

        /// <summary>
        /// List of protected location that allowed an asssembly or executable dependency be allowed to load
        /// </summary>
        private static readonly List<string> protectedLocation;

        /// <summary>
        /// List of predefined file paths can marshal the COM interface
        /// </summary>
        private static readonly List<string> allowedProcess;

         /// <summary>
        /// Initialize the <see cref="VerificationProvider"/> class
        /// </summary>
        static VerificationProvider()
        {
            //
            // Populate list of certificate properties that neceessary to evaluate a file as Torritix trusted
            //
            attributesTorritixSigned = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("CN", "Torritix"),
                new KeyValuePair<string, string>("CN", "Torritix Inc"),
                new KeyValuePair<string, string>("CN", "Torritix Inc."),
                new KeyValuePair<string, string>("CN", "Torritix Technologies Inc.")
            };

            //
            // Allow file only loads from System32\Wbem folder
            //
            protectedLocation = new List<string> { @"%windir%\System32\wbem" };

            //
            // Allow Wmi hosting process initializes the Verification module
            //
            allowedProcess = new List<string> { @"%windir%\System32\wbem\WmiPrvSE.exe" };

            //
            // Expend dynamic system environment variables
            //
            for (int index = 0; index < protectedLocation.Count; ++index)
            {
                // Paths are expanded and normalized once at type initialization, so the later
                // comparisons run against full paths.
                protectedLocation[index] = Path.GetFullPath(Environment.ExpandEnvironmentVariables(protectedLocation[index]));
            }

            for (int index = 0; index < allowedProcess.Count; ++index)
            {
                allowedProcess[index] = Path.GetFullPath(Environment.ExpandEnvironmentVariables(allowedProcess[index]));
            }
        }

        /// <summary>
        /// Parses the subject of the certificate into its attributes.
        /// </summary>
        /// <param name="certificate">The certificate to parse.</param>
        /// <returns>The attribute names with their values.</returns>
        private static IReadOnlyDictionary<string, List<string>> ParseCertificate(X509Certificate2 certificate)
        {
            var attributes = new Dictionary<string, List<string>>();
            // Repeated attribute names, such as two OU entries, collect into one list in subject
            // order.
            foreach (var parts in SplitDistinguishedName(certificate.Subject))
            {
                var key = parts.Key;
                var value = parts.Value;
                if (attributes.ContainsKey(key))
                {
                    attributes[key].Add(value);
                }
                else
                {
                    attributes.Add(key, new List<string> { value });
                }
            }

            return attributes;
        }

        /// <summary>
        /// Splits a distinguished name into its attribute names and values, honouring quoted values.
        /// </summary>
        /// <param name="name">The distinguished name.</param>
        /// <returns>The attribute names with their values.</returns>
        private static List<KeyValuePair<string, string>> SplitDistinguishedName(string name)
        {
            var result = new List<KeyValuePair<string, string>>();
            var key = new StringBuilder();
            var value = new StringBuilder();
            bool inValue = false, inQuotes = false, quoted = false;

            for (int i = 0; i <= name.Length; ++i)
            {
                // i == name.Length acts as a final separator so the last attribute is flushed. ','
                // and '+' split only outside quotes, and each '+' part of a multi-valued name
                // becomes its own pair.
                if (i == name.Length || (!inQuotes && (name[i] == ',' || name[i] == '+')))
                {
                    // A segment without '=' or with an unclosed quote yields no pair.
                    if (inValue && !inQuotes)
                    {
                        // Quoted values are kept verbatim and unquoted ones are trimmed: CN =
                        // "Torritix Inc" , O=X gives ("CN", "Torritix Inc") and ("O", "X").
                        result.Add(new KeyValuePair<string, string>(key.ToString().Trim(), quoted ? value.ToString() : value.ToString().Trim()));
                    }

                    key.Clear();
                    value.Clear();
                    inValue = inQuotes = quoted = false;
                    continue;
                }

                char c = name[i];
                if (!inValue)
                {
                    // Only the first '=' ends the key; later ones become part of the value.
                    if (c == '=') { inValue = true; } else { key.Append(c); }
                    continue;
                }

                if (c == '"')
                {
                    // A doubled quote inside quotes is a literal quote: "a""b" gives a"b.
                    if (inQuotes && i + 1 < name.Length && name[i + 1] == '"')
                    {
                        value.Append('"');
                        ++i;
                    }
                    else if (inQuotes)
                    {
                        inQuotes = false;
                    }
                    else if (!quoted)
                    {
                        // The opening quote drops any whitespace gathered before it. A second
                        // quoted run after the closing quote is ignored, because quoted stays
                        // true.
                        value.Clear();
                        inQuotes = quoted = true;
                    }
                    continue;
                }

                // After the closing quote, characters are dropped until the next separator.
                if (inQuotes || !quoted)
                {
                    value.Append(c);
                }
            }

            return result;
        }

        /// <summary>
        /// Retrieve the Authenticode signature(s) and use the predicate to verify the condition.
        /// </summary>
        /// <param name="path">The full path name of the file.</param>
        /// <param name="predicate">The predicate that executed to verify the file.</param>
        /// <returns><c>true</c> if the condition is true for any of the files' signature. Otherwise <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="predicate"/> function is invalid</exception>
        private static bool Exist(string path, Predicate<IReadOnlyDictionary<string, List<string>>> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException("Invalid predicate");
            }

            try
            {
                var authenticode = new Authenticode(path);
                return authenticode.GetSigningInfo()
                    .Select(signature => ParseCertificate(signature.Certificate))
                    .Where(attributes => attributes.Count > 0)
                    .Any(predicate.Invoke);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
                // ExternalException, which includes WinVerifyTrust failing on unsigned or
                // untrusted files, yields false. Other exceptions, such as ArgumentException for a
                // missing file, are traced and rethrown.
                if (exception is System.Runtime.InteropServices.ExternalException)
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>Verifies the specified hash value.</summary>
        /// <param name="path">The full path name of the file.</param>
        /// <param name="hashValue">The supplied hash value to verify whether the file has trusted.</param>
        /// <param name="hashType">The hash algorithm name.</param>
        /// <returns><c>true</c> if file verification is successful. Otherwise <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="path"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException">The <paramref name="hashValue"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="path"/> is invalid or does not exist.</exception>
        /// <exception cref="NotImplementedException">The <paramref name="hashType"/> is undefined.</exception>
        public static bool VerifyHash(string path, string hashValue, HashType hashType)
        {
            // A whitespace-only path or hash also throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (string.IsNullOrWhiteSpace(hashValue))
            {
                throw new ArgumentNullException(nameof(hashValue));
            }

            if (!File.Exists(path))
            {
                throw new ArgumentException("File '" + path + "' does not exists");
            }

            // A HashType value cast from an undefined number reaches default and throws
            // NotImplementedException.
            switch (hashType)
            {
                case HashType.MD5: return HashProvider<MD5CryptoServiceProvider>.Verify(hashValue, path);
                case HashType.SHA1: return HashProvider<SHA1CryptoServiceProvider>.Verify(hashValue, path);
                case HashType.SHA256: return HashProvider<SHA256CryptoServiceProvider>.Verify(hashValue, path);
                case HashType.SHA384: return HashProvider<SHA384CryptoServiceProvider>.Verify(hashValue, path);
                case HashType.SHA512: return HashProvider<SHA512CryptoServiceProvider>.Verify(hashValue, path);
                default: throw new NotImplementedException("Invalid hashType");
            }
        }

        /// <summary>
        /// Determines whether the file is signed.
        /// </summary>
        /// <param name="path">The full path name of the file.</param>
        /// <returns><c>true</c>If signed. Otherwise <c>false</c>.</returns>
        public static bool IsSigned(string path)
        {
            try
            {
                var authenticode = new Authenticode(path);
                return authenticode.GetSigningInfo().Count > 0;
            }
            catch (Exception exception)
            {

                Trace.WriteLine(exception);


                // Same mapping as in Exist. A file whose signers have no certificate also returns
                // false, because the list is empty.
                if (exception is System.Runtime.InteropServices.ExternalException) { return false; }
                throw;
            }
        }

        /// <summary>
        /// Determines whether the file is signed by Torritix
        /// </summary>
        /// <param name="pathName">The path name.</param>
        /// <returns><c>true</c> if the file is Torritix signed. Otherwise <c>false</c>.</returns>
        public static bool IsTorritixSigned(string pathName)
        {
            // Matches when any signature's subject has a CN whose values include one of the listed
            // names as a whole value, ignoring case. "Torritix Ltd" does not match.
            return Exist(pathName, item => attributesTorritixSigned.Any(pair => item.Any(attr => attr.Key.Equals(pair.Key, StringComparison.OrdinalIgnoreCase) && attr.Value.Contains(pair.Value, StringComparer.OrdinalIgnoreCase))));
        }

        /// <summary>
        /// Determines whether the path is protected location.
        /// </summary>
        /// <param name="pathName">The protected path name.</param>
        /// <returns><c>true</c> if the path is protected location. Otherwise <c>false</c>.</returns>
        public static bool IsProtectedLocation(string pathName)
        {
            // Only the immediate parent directory is compared: C:\Windows\System32\wbem\x.dll
            // matches, but a file in a subfolder of wbem does not. GetFullPath resolves ".."
            // first.
            var fullPath = Path.GetDirectoryName(Path.GetFullPath(pathName));
            return protectedLocation.Any(item => item.Equals(fullPath, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Determines whether the process is allowed.
        /// </summary>
        /// <param name="pathName">The process path name.</param>
        /// <returns><c>true</c> if the process is allowed. Otherwise <c>false</c>.</returns>
        public static bool IsAllowedProcess(string pathName)
        {
            var fullPathName = Path.GetFullPath(pathName);
            // The whole normalized path must equal a listed one, ignoring case.
            return allowedProcess.Any(item => item.Equals(fullPathName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}

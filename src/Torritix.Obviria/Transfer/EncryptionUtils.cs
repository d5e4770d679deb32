using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// Provide some encryption utilities.
	/// </summary>
	public static class EncryptionUtils
	{
		/// <summary>
		/// The salt used for compute the hash.
		/// </summary>
		private const string SALT = "SALT_PLACEHOLDER";

		/// <summary>
		/// Hash a string with salt. This is to make sure the input string can be 
		/// only hashed by one agent or one catalog server, who has the said salt in his binary.
		/// Even if attackers get this function and the hash string, they still cannot get 
		/// the original string according to the hash value.
		/// </summary>
		/// <param name="str">the input string</param>
		/// <returns>the hash string of input string</returns>
		public static string GetStringHashWithSalt(string str)
		{
			return GetStringHash(str, SALT);
		}

		/// <summary>
		/// Get the hash of a string with a salt.
		/// </summary>
		/// <param name="str">the string for hashing</param>
		/// <param name="salt">some alt string passed in. Note the salt value has to be the same when verifying the hash string.</param>
		/// <returns>the hash string of an input string with salt</returns>
		public static string GetStringHash(string str, string salt)
		{
			// The hashed text is str, then salt, then the hex SHA-256 of salt. Verification must
			// use the same salt and the same order, or no stored hash will match. A null str
			// hashes the same as an empty one, because concatenation treats null as empty.
			return GetStringHash(str + salt + GetStringHash(salt));
		}

		/// <summary>
		/// Verify a input string with a hashed string.
		/// </summary>
		/// <param name="input">the input string</param>
		/// <param name="hash">the hash string</param>
		/// <returns>true if input string is correct</returns>
		public static bool VerifyStringHashWithSalt(string input, string hash)
		{
			string inputHash = GetStringHashWithSalt(input);

			// GetStringHash emits lower-case hex. Ignoring case lets an upper-case copy of the
			// same hash still verify.
			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			return comparer.Compare(inputHash, hash) == 0;

		}
		
		/// <summary>
		/// Calculate the SHA256 hash for a file
		/// without case-sensitive and delimiter
		/// Example: "F112AE0A79A9C5ADD01C6ED7F02EFEAD7F31637686F341F2CEF71FBA48601FB7"
		/// </summary>
		/// <param name="filename">provide the full file path name </param>
		/// <returns>return the SHA256 file hash</returns>
		public static string GetFormattedFileHash(string filename)
		{
			// BitConverter yields upper-case pairs joined by '-', like "F1-12-AE". Removing the
			// dashes leaves 64 upper-case characters for a 32-byte hash.
			return BitConverter.ToString(ComputeFileHash(filename)).Replace("-", string.Empty);
		}

		/// <summary>
		/// Calculate the SHA256 hash for a file
		/// with case-sensitive and delimiter
		/// Example: "f112ae0a79a9c5add01c6ed7f02efead7f31637686f341f2cef71fba48601fb7"
		/// </summary>
		/// <param name="file">provide the full file path name </param>
		/// <returns>return the SHA256 file hash</returns>
		public static string GetSolidFileHash(string file)
		{
			byte[] hash = ComputeFileHash(file);
			StringBuilder sb = new StringBuilder();
			foreach (var b in hash)
			{
				// "x2" writes two zero-padded lower-case digits per byte, so 0x0A becomes "0a" and
				// the result is always 64 characters.
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Compute the hash string of the input string.
		/// </summary>
		/// <param name="plain">the original input string</param>
		/// <returns>the hash string</returns>
		public static string GetStringHash(string plain)
		{
			using (SHA256 sha256Hash = new SHA256CryptoServiceProvider())
			{
				// UTF-8 bytes are hashed, so the hash does not depend on the machine's code page.
				// A null plain throws here.
				byte[] hashBytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(plain));
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < hashBytes.Length; i++)
				{
					sb.Append(hashBytes[i].ToString("x2"));
				}
				return sb.ToString();
			}
		}

		static byte[] ComputeFileHash(string file)
		{
			using (SHA256 sha256 = new SHA256CryptoServiceProvider())
			{
				// FileMode.Open throws if the file does not exist. FileShare.Read lets other
				// readers in but fails while another handle holds the file open for writing.
				using (var filestream = new FileStream(file, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					return sha256.ComputeHash(filestream);
				}
			}
		}
	}
}

/*
 * Checks a file against an expected checksum: Validate opens it read-only, ComputeHash hashes its
 * bytes with the algorithm picked by the code type, and the hex result is compared with the
 * expected code.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Torritix.Client.Framework.Downloader.Interfaces;

namespace Torritix.Client.Framework.Downloader.FileDownloadValidator
{
	public class FileIntegrityValidator
	{
	    public bool Validate(string filename, VerificationCodeType codeType, string code)
	    {
		    var result = false;
		    using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
		    {
			    var hashCodeCalculated = ComputeHash(fileStream, codeType);
			    // BitConverter gives uppercase hex, so ignoring case lets a lowercase expected
			    // code still match.
			    if (String.Compare(hashCodeCalculated, code, StringComparison.OrdinalIgnoreCase) == 0)
			    {
				    result = true;
			    }
		    }
		    return result;
	    }

	    private string ComputeHash(Stream fileStream, VerificationCodeType codeType)
	    {
		    HashAlgorithm hashAlgorithm;
		    switch (codeType)
		    {
			    case VerificationCodeType.Sha256:
				    hashAlgorithm = new SHA256CryptoServiceProvider();
				    break;
			    default:
				    hashAlgorithm = null;
				    break;
		    }
		    if (hashAlgorithm == null)
		    {
			    return string.Empty;
		    }
		    var hashBytes = hashAlgorithm.ComputeHash(fileStream);
		    // BitConverter yields pairs such as "AB-12"; dropping the dashes gives "AB12", so
		    // SHA-256's 32 bytes become 64 characters.
		    return BitConverter.ToString(hashBytes).Replace("-", "");
	    }
	}
}

using System.IO;
using System.Reflection;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.Obviria.Verification;

namespace Torritix.Client.Framework.Security
{
    /// <summary>
    /// Reads an update manifest: JSON in a resource of an assembly that Torritix signed, read only once the
    /// assembly's signature is verified.
    /// </summary>
    public class JsonSigningManifestDllVerifier : IJsonSigningVerifier
    {
        private readonly string _ResourceName;

        public JsonSigningManifestDllVerifier(string resourceName)
        {
            _ResourceName = resourceName;
        }

        public bool Verify(string manifestFilePath, out string json)
        {
            json = null;
            byte[] image;
            using (FileStream file = new FileStream(manifestFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (MemoryStream copy = new MemoryStream())
                {
                    file.CopyTo(copy);
                    image = copy.ToArray();
                }
                if (!VerificationProvider.IsTorritixSigned(manifestFilePath))
                {
                    return false;
                }
            }

            using (Stream resource = Assembly.Load(image).GetManifestResourceStream(_ResourceName))
            {
                if (resource == null)
                {
                    return false;
                }
                json = new StreamReader(resource).ReadToEnd();
                return true;
            }
        }
    }
}

namespace Torritix.Client.Framework.Security.Interfaces
{
    /// <summary>
    /// Verifies the signature of an update manifest.
    /// </summary>
    public interface IJsonSigningVerifier
    {
        /// <summary>
        /// Gives the manifest's JSON when the manifest file is signed, else false.
        /// </summary>
        bool Verify(string manifestFilePath, out string json);
    }
}

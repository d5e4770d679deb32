namespace Torritix.Client.Framework.Security.Interfaces
{
    /// <summary>
    /// Verifies the signature of a downloaded installer.
    /// </summary>
    public interface IFileSigningVerifier
    {
        bool Verify(string filePath);
    }
}

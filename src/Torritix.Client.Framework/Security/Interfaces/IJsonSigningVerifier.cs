namespace Torritix.Client.Framework.Security.Interfaces
{
    /// <summary>
    /// Verifies the signature of an update manifest.
    /// </summary>
    public interface IJsonSigningVerifier
    {
    }
}

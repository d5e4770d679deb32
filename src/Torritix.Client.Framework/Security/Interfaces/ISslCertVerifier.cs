namespace Torritix.Client.Framework.Security.Interfaces
{
    /// <summary>
    /// Verifies the certificate of the update download site.
    /// </summary>
    public interface ISslCertVerifier
    {
    }
}

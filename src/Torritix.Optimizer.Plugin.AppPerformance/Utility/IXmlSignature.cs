namespace RalveZa.Plugin.AppPerformance.Utility
{
    /// <summary>
    /// Sign the profile with a digital certificate.
    /// </summary>
    public interface IXmlSignature
    {
        /// <summary>
        /// Sign the Xml file with the certificate
        /// </summary>
        /// <param name="xmlText">The Xml text to sign</param>
        /// <returns>The signed Xml text</returns>
        string SignXml(string xmlText);
    }
}

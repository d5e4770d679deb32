/*
 * Checks that an XML string carries a signature made with the fixed RSA key held in this class.
 * VerifyXml wraps VerifyXmlWithKey and turns any exception into false. VerifyXmlWithKey registers
 * RSA-SHA256, parses the text with DTDs prohibited, requires exactly one Signature element and
 * checks it against that key. DeleteOldSignature is separate: it strips the first Signature
 * element from a document the caller has already loaded.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Deployment.Internal.CodeSigning;
namespace dynamicLearningSupp2
{
    public static class CXmlSig
    {
        /// <summary>
        /// Public RSA key in .NET XML key format, with a Base64 modulus and exponent, loaded by
        /// VerifyXmlWithKey for every check.
        /// </summary>
        const String PUBLIC_KEY = "<RSAKeyValue><Modulus>od4rk7Vrf7KWK/Ct15WClHyUeXUwGd5FP7IvX/iIpCtvMRFdMDZy+yvtsTin2PXtyX9q0jFGJRIdFM3cSen2gHHFC3EUEh0lDJVotdPm2qk7cRmeqe7ihjvLYkRgyt33czdhixEsTYWOrRFv0xAntegM39jC6dM58KyzSYHf66gnQSnoxZWGzpFeKbs65OLc7HUlvr4cgfGevQRCfJgbYiuTY7W6TJGlf0Hg+52DZUCpC0aAvvxCbJDYvrdPGx2zd+nYgEkPWgjRug4CeozYzH0bFNEAXwxwHyQaH4NGobDxRWEXIggLd5aDMlXjwZUIeYtLXsN24guLdlT+JRtT2atO8TgAtv9zoePX9Za0zawBCknovrMhfD26FrSdoFxCdoGpccaQRMfvvVluBjIpZYwxxp9wJWZMy9tLGPIQ3mnWwvZaerIvyV0B8ambaSthjmcshtJUVTvQ1h4x9WqLB6ZabZB9Tfey/z5VahQD+ELLyF8+F+ipNG3SKL55hFa3M8r6YJlsyx45FjIpyYmWhW8FJHipddfv0VxzfRl8kvRLvVlqgYtrePSb3qH/wD7EJy/45BD5Oj0extFbuYKWoUGdr4TlgfbfCKOtbScKUd6FWDN26oRIHBu6DWRSR0vZl87VxaKVQuC8k5it+K50Xz6978xEKotZRekW0eLNemE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public static void DeleteOldSignature(XmlDocument doc)
        {
            // GetElementsByTagName matches the qualified name anywhere in the tree, so a prefixed
            // element such as ds:Signature is not found here.
            XmlNodeList nodeList = doc.GetElementsByTagName("Signature");
            if (nodeList.Count == 0)
            {
                CDebug.Debug("DeleteOldSignature: xml has no old signature");
                return; // nothing to do here
            }
            try
            {
                // Diagnostics
                CDebug.Debug("DeleteOldSignature: nodelist count " + nodeList.Count);
                CDebug.Debug("DeleteOldSignature: nodeList.Item(0) " + nodeList.Item(0)?.InnerXml);
                CDebug.Debug("DeleteOldSignature: nodeList[0].ParentNode " + nodeList[0].ParentNode?.InnerXml);

                CDebug.Debug("DeleteOldSignature: removing signature");
                // Only the first match is removed, so with two Signature elements the second one
                // stays; a node without a parent is skipped.
                nodeList[0].ParentNode?.RemoveChild(nodeList[0]);
                CDebug.Debug("DeleteOldSignature: done removing signature");
            }
            catch (Exception e)
            {
                // The exception is swallowed, leaving the document as it was when the failure
                // happened.
                CDebug.Debug("DeleteOldSignature: exception " + e.Message);
            }
        }
        /// <summary>
        /// Parses text into a document, returning null instead of throwing when the reader cannot
        /// be created or Load fails, for example on malformed XML or a DOCTYPE.
        /// </summary>
        static XmlDocument SafeLoadXmlString(String xmlText)
        {
            XmlDocument doc = new XmlDocument();
            XmlReader reader;
            XmlReaderSettings settings = new XmlReaderSettings();

            // Whitespace is part of the signed content, so dropping it would change the digests
            // and make a valid signature fail.
            doc.PreserveWhitespace = true;

            try
            {
                // Prohibit makes a DOCTYPE raise an exception during Load, and a null resolver
                // stops external resources from being fetched.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                reader = XmlReader.Create(new StringReader(xmlText), settings);
            }
            catch (Exception e)
            {
                CDebug.Debug("SafeLoadXmlString: exception " + e.Message);
                return null;
            }
            try
            {
                doc.Load(reader);
            }
            catch (Exception e)
            {
                CDebug.Debug("SafeLoadXmlString: exception " + e.Message);
                return null;
            }

            CDebug.Debug("SafeLoadXmlString: done");
            return doc;
        }

        static void RegisterSha256()
        {
            // Maps the rsa-sha256 SignatureMethod URI to a signature description, so SignedXml can
            // handle signatures that use it.
            CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
        }

        /// <summary>
        /// Any exception from parsing, signature loading or checking yields false, so callers only
        /// ever see a boolean.
        /// </summary>
        public static bool VerifyXml(String xmlText)
        {
            try
            {
                return VerifyXmlWithKey(xmlText);
            }
            catch (Exception e)
            {
                CDebug.Debug("VerifyXml: exception " + e.Message);
                return false;
            }
        }
        static bool VerifyXmlWithKey(String xmlText)
        {
            // Must run before CheckSignature; it is repeated on every call.
            RegisterSha256();
            XmlDocument doc = SafeLoadXmlString(xmlText);

            SignedXml signedXml = new SignedXml(doc);

            // Find the "Signature" node and create a new
            // XmlNodList object.
            XmlNodeList nodeList = doc.GetElementsByTagName("Signature");

            // Fail if no signature was found.
            if (nodeList.Count == 0)
            {
                CDebug.Debug("VerifyXmlWithKey: no signature found");
                return false;
            }
            // Fail if more than one signature was found.
            if (nodeList.Count > 1)
            {
                CDebug.Error("VerifyXmlWithKey: More than one signature was found from the XML document.");
                return false;
            }

            // Load the first <signature> node.  
            signedXml.LoadXml((XmlElement)nodeList[0]);

            // Check the signature and return the result.
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            key.FromXmlString(PUBLIC_KEY);

            // Passing an explicit key means any KeyInfo inside the signature is ignored and only
            // the embedded key can verify; the reference digests are also recomputed.
            bool res = signedXml.CheckSignature(key);
            // Releases the key's resources before the result is returned.
            key.Clear();
            return res;
        }
    }
}

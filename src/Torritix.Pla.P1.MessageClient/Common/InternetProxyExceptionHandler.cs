using System;
using System.Net;
using Torritix.Pla.P1.MessageClient;
using Torritix.Pla.P1.MessageClient.Exceptions;

namespace Torritix.Pla.P1.Common
{
    public static class InternetProxyExceptionHandler
    {
        /// <summary>
        /// Throws a <see cref="ProxySettingException"/> when <paramref name="exception"/> (or an inner one) is a proxy failure:
        /// the proxy's name did not resolve, or the proxy asked for authentication (HTTP 407).
        /// </summary>
        public static void CheckForAndThrowProxySettingsException(ProxySettings proxySettings, Exception exception)
        {
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                WebException webException = current as WebException;
                if (webException == null)
                {
                    continue;
                }

                HttpWebResponse response = webException.Response as HttpWebResponse;
                if (webException.Status == WebExceptionStatus.ProxyNameResolutionFailure
                    || (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired))
                {
                    throw new ProxySettingException(string.Format("Proxy {0}: {1}", proxySettings?.ProxyUri, webException.Message));
                }
            }
        }
    }
}

using System;
using System.Net;

namespace Torritix.Obviria.FrameworkCore.Net
{
    /// <summary>
    ///     Web proxy selection.
    /// </summary>
    public static class Proxy
    {
        /// <summary>
        ///     The proxy the system settings (automatic detection, configuration script or fixed proxy) choose for
        ///     <paramref name="destination" />, with the default credentials; null when the destination is reached directly.
        /// </summary>
        public static IWebProxy AutoSelect(Uri destination)
        {
            var proxy = WebRequest.GetSystemWebProxy();
            if (proxy == null || proxy.IsBypassed(destination))
            {
                return null;
            }

            proxy.Credentials = CredentialCache.DefaultCredentials;

            return proxy;
        }
    }
}

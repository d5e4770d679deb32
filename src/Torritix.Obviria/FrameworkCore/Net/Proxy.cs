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
        ///     The proxy that the system settings (automatic detection, configuration script or fixed proxy) choose for
        ///     <paramref name="destination" />, with the default credentials; for a destination they reach directly, the
        ///     system proxy itself, which sends it directly.
        /// </summary>
        public static IWebProxy AutoSelect(Uri destination)
        {
            var proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            if (proxy.IsBypassed(destination))
            {
                return proxy;
            }

            return new WebProxy(proxy.GetProxy(destination)) { Credentials = CredentialCache.DefaultCredentials };
        }
    }
}

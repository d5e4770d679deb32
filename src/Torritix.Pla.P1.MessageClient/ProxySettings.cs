using System;
using System.Net;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// The proxy to use: a ready <see cref="Proxy"/>, or an address with credentials.
    /// </summary>
    public class ProxySettings
    {
        public IWebProxy Proxy { get; set; }

        public Uri ProxyUri { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }
    }
}

using System;

namespace Torritix.Pla.LogFile.Capture.SDK.Exceptions
{
    /// <summary>
    /// The web proxy in use failed the upload (it was not found or asked for authentication).
    /// </summary>
    public class ProxySettingException : Exception
    {
        public ProxySettingException(string message) : base(message)
        {
        }
    }
}

using System;

namespace Torritix.Pla.P1.MessageClient.Exceptions
{
    public class ProxySettingException : Exception
    {
        public ProxySettingException(string message) : base(message)
        {
        }
    }
}

/*
 * Exception type for plugin setting failures that holds a FailCode next to the usual message and
 * inner exception. The code is set once in a constructor and read back through GetFailCode.
 */
using System;
using RalveZa.Contract;
using Torritix.Enterprise.Client.Framework;

namespace NetworkPlugin.Settings
{
    /* Network Exception is for all Plugin specific Exceptions */
    /// <summary>
    /// Plugininvocationexception is base
    /// </summary>
    public class PluginSettingException : PluginInvocationException
    {
        /// <summary>
        /// Only the constructor that takes a code sets this to something other than FailCode.None.
        /// </summary>
        private FailCode _FailCode;

        public PluginSettingException(FailCode x, string message)
        : base(message)
        {
            _FailCode = x;
        }

        public PluginSettingException()
        {
            _FailCode = FailCode.None;
        }

        public PluginSettingException(string message)
        : base(message)
        {
            _FailCode = FailCode.None;
        }

        public PluginSettingException(string message, Exception innerException)
            : base(message, innerException)
        {
            _FailCode = FailCode.None;
        }

        public FailCode GetFailCode()
        {
            return _FailCode;
        }
    }
}

using System;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// Applies the caller's transformation callback to event values.
    /// </summary>
    public class DecryptionHelper
    {
        private readonly Func<string, string> _Callback;

        public DecryptionHelper(Func<string, string> callback)
        {
            _Callback = callback;
        }

        public string Decrypt(string value)
        {
            return _Callback == null ? value : _Callback(value);
        }
    }
}

using System;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Torritix.Pla.P1.Common.Security
{
    /// <summary>
    /// Signs Platinum service requests.
    /// </summary>
    public static class HmacHelper
    {
        /// <summary>
        /// Base64 HMAC-SHA256, keyed with <paramref name="secret"/>, of the values as "key=value" pairs sorted by key and joined by '&amp;'.
        /// </summary>
        public static string GenerateHmac(string secret, NameValueCollection values)
        {
            string canonical = string.Join("&", values.AllKeys.OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + values[k]));
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(canonical)));
            }
        }

        public static string MakeRandomString()
        {
            byte[] bytes = new byte[24];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return Convert.ToBase64String(bytes);
        }
    }
}

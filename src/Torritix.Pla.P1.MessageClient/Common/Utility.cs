using Newtonsoft.Json.Linq;

namespace Torritix.Pla.P1.Common
{
    public static class Utility
    {
        /// <summary>
        /// True when <paramref name="json"/> parses; a <see cref="Newtonsoft.Json.JsonException"/> otherwise.
        /// </summary>
        public static bool ValidateJson(string json)
        {
            JToken.Parse(json);

            return true;
        }
    }
}

using System;

namespace Torritix.Obviria.Logger
{
    /// <summary>
    /// The access token ("art") that every command to the ExpressConnect service carries: the time it was made,
    /// followed by what the caller adds to it.
    /// </summary>
    public static class Art
    {
        private static ILog _Logger;

        /// <summary>
        /// Answers the ExpressConnect library's strobe with a fresh token.
        /// </summary>
        public static readonly Func<string, string> Strobe = Make;

        public static string Make()
        {
            return Make(null);
        }

        public static string Make(string suffix)
        {
            string token = DateTime.UtcNow.Ticks.ToString("x16") + suffix;
            _Logger?.Debug("Art.Make: new token");
            return token;
        }

        public static void SetLogger(ILog logger)
        {
            _Logger = logger;
        }
    }
}

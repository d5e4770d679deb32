namespace Torritix.Obviria.Logger
{
    /// <summary>
    /// Formatting of log texts.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// string.Format over this text as the format.
        /// </summary>
        public static string FormatString(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}

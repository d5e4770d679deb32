namespace RalveZa.Contract.Settings
{
    public static partial class SettingsChangeResult
    {
        /// <summary>
        /// Creates a <see cref="FailResult"/> whose reason is a text more particular than the description of its code
        /// </summary>
        /// <param name="code">The <see cref="FailCode"/> of the fail result</param>
        /// <param name="supplemental">The reason of the failure</param>
        /// <returns>A <see cref="FailResult"/></returns>
        public static FailResult Fail(FailCode code, string supplemental)
        {
            return new FailResult(code, new DisplayableValue<string>(supplemental));
        }
    }
}

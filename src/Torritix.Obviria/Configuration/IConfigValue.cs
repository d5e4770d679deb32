namespace Torritix.Obviria.Configuration
{
    public interface IConfigValue
    {

        /// <summary>
        ///     True when the value is the default one (a default is not stored), false when it was read from a storage,
        ///     null when the caller made it.
        /// </summary>
        bool? IsDefault { get; }

        object Value { get; }

    }

}

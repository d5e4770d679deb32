namespace RalveZa.Plugin.LorveVan.DisplayableElements
{
    using Torritix.Obviria.Configuration;
    using RalveZa.Contract.LorveVan;

    /// <summary>
    ///     Internal class to cache the serializable object
    /// </summary>
    /// <typeparam name="T">deserialized object</typeparam>
    internal sealed class Status<T> : Config<Status<T>>
    {
        #region Properties

        /// <summary>
        ///     Read/write access to root element State Value of type <see cref="DisplayableElementStatus" />
        ///     <para />
        ///     Optional; Default = <see cref="DisplayableElementStatus.Enabled" />
        /// </summary>
        public static ConfigValue<DisplayableElementStatus> Value
        {
            get { return Get(DisplayableElementStatus.Active); }
            set { Set(value); }
        }

        #endregion Properties
    }
}

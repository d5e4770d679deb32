/*
 * Finds the localized name, description and value map for a settings name in the culture it was
 * built with. A static table keyed by property name and culture name is built once from
 * _ItemArray. Get tries the full culture name first and then the two-letter language code.
 * _ItemArray is created empty here, so the table has no entries and Get returns null for every
 * name.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RalveZa.Contract.Settings;
using System.Globalization;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class SettingsLocalization : ISettingsLocalization
    {
        #region Private Static Fields
        private static readonly LocalizedSettingsProperty[] _ItemArray;
        private static readonly Dictionary<LocalizationKey, LocalizedSettingsItem> _LocalizationMap;

        #endregion

        #region Private Read-only Fields

        private readonly CultureInfo _CultureInfo;

        #endregion

        #region Static Constructors

        static SettingsLocalization()
        {
            _ItemArray = new LocalizedSettingsProperty[0];

            // Makes one entry per property and culture pair; a repeated pair would make
            // ToDictionary throw.
            _LocalizationMap = _ItemArray.SelectMany(item => item.CultureArray,
                    (property, culture) => new { Key = new LocalizationKey(property.Name, culture.Name), Item = culture.Item })
                    .ToDictionary(item => item.Key, item => item.Item);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SettingsLocalization class based on the current UI culture
        /// </summary>
        public SettingsLocalization()
        {
            this._CultureInfo = CultureInfo.CurrentUICulture;
        }

        public SettingsLocalization(CultureInfo cultureInfo)
        {
            this._CultureInfo = cultureInfo;
        }

        #endregion

        #region ISettingsLocalization Members

        public LocalizedSettingsItem Get(SettingsName name)
        {
            LocalizedSettingsItem item;
            // For culture "de-AT", the lookup tries the key (name, "de-AT") first and then (name,
            // "de").
            if (_LocalizationMap.TryGetValue(new LocalizationKey(name, _CultureInfo.Name), out item))
            {
                return item;
            }
            if (_LocalizationMap.TryGetValue(new LocalizationKey(name, _CultureInfo.TwoLetterISOLanguageName), out item))
            {
                return item;
            }
            return null;
        }
        #endregion
    }
}

/*
 * Identifies one localized entry by pairing a settings property name with a culture name. Value
 * equality over both parts lets instances serve as dictionary or set keys.
 */
using System;
using Torritix.Obviria.FrameworkCore;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class LocalizationKey : IEquatable<LocalizationKey>
    {
        public SettingsName PropertyName { get; private set; }
        public string CultureName { get; private set; }
        public LocalizationKey(SettingsName propertyName, string cultureName)
        {
            PropertyName = propertyName;
            CultureName = cultureName;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as LocalizationKey);
        }
        public override int GetHashCode()
        {
            return ObjectEx.CombineHashCode(PropertyName, CultureName);
        }
        public bool Equals(LocalizationKey other)
        {
            // Both parts must be equal by ==. A null argument gives false, as does a
            // non-LocalizationKey, which arrives here as null through Equals(object).
            return other != null && PropertyName == other.PropertyName && CultureName == other.CultureName;
        }
        public override string ToString()
        {
            return string.Format("{0}.{1}", PropertyName, CultureName);
        }
    }
}

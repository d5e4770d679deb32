/*
 * Represents a supported language as a validated language value plus a display name, and compares
 * instances by value only. Instances come only from the static fields. The static constructor
 * collects every public static Language field by reflection into a map, and Create and TryCreate
 * use that map to turn a LanguageValue back into its known Language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Update
{
    [DataContract(Name = "Language")]
    [Serializable]
    internal struct Language
    {
        private static readonly Dictionary<LanguageValue, Language> _LanguageValueToLanguageMap;

        public static readonly Language English;

        private LanguageValue _Value;

        private string _Name;

        [DataMember(Name = "Value")]
        public LanguageValue Value
        {
            get { return _Value; }
            private set { _Value = value; }
        }

        [DataMember(Name = "Name")]
        public string Name
        {
            get { return _Name; }
            private set { _Name = value; }
        }

        static Language()
        {
            // English must be assigned before the reflection scan below; otherwise the map would
            // record the field's default value.
            English = new Language(new LanguageValue("en"), "English");

            Type languageType = typeof(Language);

            // Two fields that share a value would make ToDictionary throw and the type fail to
            // initialize.
            _LanguageValueToLanguageMap = languageType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly).Where(item => item.FieldType == languageType).Select(item => item.GetValue(null)).Cast<Language>().ToDictionary(item => item.Value, item => item);
        }

        private Language(LanguageValue value, string name)
        {
            _Value = value;
            _Name = name;
        }

        public override int GetHashCode()
        {
            return _Value.GetHashCode();
        }

        /// <summary>
        /// Only the value is compared, so two instances with the same code but different names are
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Language)
            {
                Language language = (Language)obj;
                return _Value == language._Value;
            }

            return false;
        }

        public override string ToString()
        {
            return _Value;
        }

        public static bool operator ==(Language left, Language right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(Language left, Language right)
        {
            return !object.Equals(left, right);
        }

        public static Language Create(LanguageValue languageValue)
        {
            if (TryCreate(languageValue, out Language language))
            {
                return language;
            }

            throw new ArgumentException($"Unable to map component type value '{languageValue}' to a Language");
        }

        /// <summary>
        /// For the value "en" this yields English; a value with no matching field returns false and
        /// a default Language.
        /// </summary>
        public static bool TryCreate(LanguageValue languageValue, out Language language)
        {
            return _LanguageValueToLanguageMap.TryGetValue(languageValue, out language);
        }
    }
}

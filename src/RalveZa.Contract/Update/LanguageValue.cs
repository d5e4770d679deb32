/*
 * Holds a language tag such as "en" or "en-US", checks its shape on construction and splits it
 * into a language code and a country code. Only the raw string is serialized. The two codes are
 * cached fields that the getters rebuild by parsing when they are null, as after deserialization.
 * Equality, hashing and both string conversions use the raw string.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Update
{
    [DataContract(Name = "LanguageValue")]
    [Serializable]
    internal struct LanguageValue
    {
        private const string FORMAT_ERROR_TEMPLATE = "Language value '{0}' does not match expected pattern - 2 lower case characters language code (ISO 639-1) with optional dash 2 upper case characters country code (ISO 3166-1 alpha-2)";

        [DataMember(Name = "Value")]
        private readonly string _Value;

        private string _LanguageCode;

        private string _CountryCode;

        public string LanguageCode
        {
            get
            {
                if (_LanguageCode == null)
                {
                    // Parsing fills both caches at once, so the country getter can reuse this
                    // result.
                    Parse(_Value, out _LanguageCode, out _CountryCode);
                }

                return _LanguageCode;
            }
        }

        public string CountryCode
        {
            get
            {
                if (_CountryCode == null)
                {
                    Parse(_Value, out _LanguageCode, out _CountryCode);
                }

                return _CountryCode;
            }
        }

        public LanguageValue(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Parsing runs before _Value is set, so an invalid tag throws before any field is
            // kept.
            Parse(value, out _LanguageCode, out _CountryCode);
            _Value = value;
        }

        public override int GetHashCode()
        {
            return _Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is LanguageValue)
            {
                LanguageValue language = (LanguageValue)obj;
                // Comparison is ordinal and case-sensitive on the raw string, so "en-US" and
                // "en-us" differ.
                return _Value == language._Value;
            }

            return false;
        }

        public override string ToString()
        {
            return _Value;
        }

        /// <summary>
        /// Checks the number of dashes and the letter case of each part. For example, "en" returns
        /// "en" with an empty country code, and "en-US" returns "en" and "US". "en-us" fails the
        /// upper-case check, and "en-US-x" has three parts and throws.
        /// </summary>
        private static void Parse(string value, out string languageCode, out string countryCode)
        {
            // The country code starts empty so the one-part case still returns a non-null value,
            // which stops the getters from parsing again.
            countryCode = string.Empty;

            string[] splitByDash = value.Split('-');
            switch (splitByDash.Length)
            {
                case 1:
                    {
                        break;
                    }

                case 2:
                    {
                        if (splitByDash[1].All(char.IsUpper) == false)
                        {
                            throw new ArgumentException(string.Format(FORMAT_ERROR_TEMPLATE, value));
                        }

                        countryCode = splitByDash[1];
                        break;
                    }

                default:
                    {
                        throw new ArgumentException(string.Format(FORMAT_ERROR_TEMPLATE, value));
                    }
            }

            if (splitByDash[0].All(char.IsLower) == false)
            {
                throw new ArgumentException(string.Format(FORMAT_ERROR_TEMPLATE, value));
            }

            languageCode = splitByDash[0];
        }

        public static implicit operator string(LanguageValue languageValue)
        {
            return languageValue._Value;
        }

        /// <summary>
        /// The cast from string runs the constructor, so it can throw ArgumentException or
        /// ArgumentNullException.
        /// </summary>
        public static explicit operator LanguageValue(string value)
        {
            return new LanguageValue(value);
        }

        public static bool operator ==(LanguageValue left, LanguageValue right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(LanguageValue left, LanguageValue right)
        {
            return !object.Equals(left, right);
        }
    }
}

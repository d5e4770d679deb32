// Stands in for Windows.Globalization.Language (Windows Runtime): a language given by its BCP-47 tag.
using global::System;

namespace Windows.Globalization
{
    public sealed class Language
    {
        public Language(string languageTag)
        {
            if (string.IsNullOrEmpty(languageTag))
            {
                throw new ArgumentException("The language tag is not valid.", nameof(languageTag));
            }

            LanguageTag = languageTag;
        }

        public string LanguageTag { get; }
    }
}

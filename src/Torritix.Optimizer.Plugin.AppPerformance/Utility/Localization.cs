/*
 * Picks localized strings for the current language, which starts from the operating system culture
 * and can be overridden through Language. The setter lowercases the value and folds zh-hk into
 * zh-tw. GetLocalWord searches a list of LocalizationItem entries for that language and has two
 * fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    internal sealed class Localization
    {
        private static string _Language;

        /*******************************************************************
         *                            Class Method                         *
         *******************************************************************/
        static Localization()
        {
            _Language = String.Empty;

            SetDefaultLanguage();
        }

        private static void SetDefaultLanguage()
        {
            // set current language to this user from OS API
            CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
            // The two-letter code is set first, so a culture such as fr-FR gives fr. Only cultures
            // named zh-TW or zh-HK are then replaced by the five-letter zh-tw.
            Language = ci.TwoLetterISOLanguageName.ToLower();
            if (String.IsNullOrEmpty(ci.Name))
            {
                return;
            }

            if (ci.Name.ToLower().Equals("zh-tw") ||
                ci.Name.ToLower().Equals("zh-hk"))
            {
                Language = "zh-tw";
            }
        }

        /*******************************************************************
         *                            Class Method                         *
         *******************************************************************/
        public static string Language
        {
            get { return _Language; }

            set
            {
                _Language = value?.ToLower();
                if ("zh-hk".Equals(_Language))
                {
                    // Assigning through the property instead of the field runs the setter once
                    // more, and because zh-tw does not equal zh-hk, the recursion stops there.
                    Language = "zh-tw";
                }
            }
        }

        /// <summary>
        /// Get localization string based on current language
        /// </summary>
        /// <param name="localizations">localization item list</param>
        /// <returns>localization string of current language</returns>
        public static string GetLocalWord(List<LocalizationItem> localizations)
        {
            if (localizations == null)
            {
                return String.Empty;
            }

            // Items are tried in this order: an exact, case-sensitive match on Lang; then, for a
            // five-character language, its two-letter prefix (zh-tw falls back to zh); then the
            // first item, whatever its language. An empty list yields null, not an empty string.
            string localWord = localizations.FirstOrDefault(n => Language.Equals(n.Lang))?.Text;

            if (String.IsNullOrEmpty(localWord) && Language.Length == 5)
            {
                localWord = localizations.FirstOrDefault(n => Language.Substring(0, 2).Equals(n.Lang))?.Text;
            }

            if (String.IsNullOrEmpty(localWord))
            {
                localWord = localizations.FirstOrDefault()?.Text;
            }

            return localWord;
        }
    } // class Localization
} // RalveZa.Plugin.AppPerformance.Utility

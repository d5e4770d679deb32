/*
 * Looks up localized alert text in the plugin's embedded resources, choosing the language from the
 * active console user's Windows language preferences. Each lookup impersonates that user, maps the
 * first preferred language to a resource set name, falls back to English when no such set is
 * embedded, and reads the string by key. The Enum overloads use the enum name as the key, and URL
 * lookups prefix it with Url. Any failure is logged and yields an empty string, so the Find
 * methods never return null.
 */
using System;
using System.Linq;
using System.Resources;
using System.Reflection;
using Windows.System.UserProfile;
using Windows.Globalization;
using System.Globalization;
using Torritix.Obviria.Interop;
using System.Security.Principal;
using static Torritix.Obviria.Interop.Global;
using Torritix.Obviria.Logger;
using Torritix.Obviria.FrameworkCore.Shell;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert
{
    public static class StringFinder
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(StringFinder));
        public static ResourceManager ResourceManager = null;

        /// <summary>
        /// NotebookAdapter and NotebookBattery map to the System label, the two dock categories to
        /// DockingStation, and every other category to the resource named Unknown.
        /// </summary>
        public static string CategoryToString(Message.UserMessageCategory category)
        {
            String categoryString = string.Empty;
            switch (category)
            {
                case Message.UserMessageCategory.NotebookAdapter:
                case Message.UserMessageCategory.NotebookBattery:
                    categoryString = FindStringResource("System");
                    break;

                case Message.UserMessageCategory.DockAdapter:
                case Message.UserMessageCategory.Dock:
                    categoryString = FindStringResource("DockingStation");
                    break;

                default:
                    categoryString = FindStringResource(nameof(Message.UserMessageCategory.Unknown));
                    break;
            }

            return categoryString;
        }

        public static string FindStringResource(Enum name)
        {
            // Combined flag values format as a comma-separated list of names, which is then used
            // as a single key.
            string foundString = string.Empty;

            //Check Resources first
            string configValue = TryFindResource(name.ToString());
            if (!string.IsNullOrEmpty(configValue))
            {
                foundString = configValue;
            }

            return foundString;
        }

        public static string FindStringResource(string name)
        {
            string foundString = string.Empty;

            // Check Resources first
            string configValue = TryFindResource(name);
            if (!string.IsNullOrEmpty(configValue))
            {
                foundString = configValue;
            }

            return foundString;
        }

        public static string FindUrlResource(Enum name)
        {
            string foundString = string.Empty;

            /*Build string as [Url][Flag] and call on resource manager*/
            string configValue = TryFindResource(string.Format("Url{0}", name));
            if (!string.IsNullOrEmpty(configValue))
            {
                foundString = configValue;
            }

            return foundString;
        }

        /// <summary>
        /// Chinese is split by script: tags containing "hant", such as zh-Hant-TW, map to zh-TW,
        /// and every other Chinese tag maps to zh-CN. pt-PT keeps its full tag, while other
        /// languages reduce to their two-letter code, so de-AT becomes de and pt-BR becomes pt.
        /// </summary>
        private static string MapLanguage(Language userLanguage)
        {
            var culture = new CultureInfo(userLanguage.LanguageTag);
            if (culture.TwoLetterISOLanguageName.Equals("zh"))
            {
                if (userLanguage.LanguageTag.ToLower().Contains("hant"))
                    return "zh-TW"; // Do not support zh-HK now
                else
                    return "zh-CN";
            }
            else if (userLanguage.LanguageTag == "pt-PT")
            {
                return userLanguage.LanguageTag;
            }
            else
            {
                return culture.TwoLetterISOLanguageName;
            }
        }

        private static string TryFindResource(string name)
        {
            try
            {
                //Impersonate user to be able to read user registry path

                var canImpersonate = WtsAPI.WTSQueryUserToken(Kernel.WTSGetActiveConsoleSessionId(), out var token);
                if (canImpersonate)
                {
                    AdvAPI.DuplicateToken(token, SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, out var dulpToken);
                    if (dulpToken != IntPtr.Zero)
                    {
                        using (ImpersonationContext.From(dulpToken).Impersonate())
                        {
                            //Look into the Resources folder for the right .resx names to find localized strings.
                            var mapLang = MapLanguage(new Language(GlobalizationPreferences.Languages.FirstOrDefault()));
                            string realResourceName = "Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Resources." + mapLang;
                            // Manifest names carry a ".resources" suffix. A language with no
                            // embedded set, such as Resources.fi, falls back to Resources.en.
                            if (!Assembly.GetExecutingAssembly().GetManifestResourceNames().Contains(realResourceName + ".resources"))
                                realResourceName = "Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Resources.en";
                            // A new manager is built for each lookup, so a change in the user's
                            // language takes effect on the next call.
                            ResourceManager rm = new ResourceManager(realResourceName, Assembly.GetExecutingAssembly());
                            // GetString returns null for a missing key; the Find methods turn that
                            // null into an empty string.
                            var resourceValue = rm.GetString(name);
                            return resourceValue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), e);
            }

            return string.Empty;
        }
    }
}

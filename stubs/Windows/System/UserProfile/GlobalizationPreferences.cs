// Stands in for Windows.System.UserProfile.GlobalizationPreferences (Windows Runtime): the user's preferred languages,
// taken from the locale settings of this machine's user in the order POSIX gives them for messages (LANGUAGE's list,
// then LC_ALL, LC_MESSAGES, LANG); the C/POSIX locale, whose messages are English, stands for en-US.
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        public static IReadOnlyList<string> Languages
        {
            get
            {
                var names = (Environment.GetEnvironmentVariable("LANGUAGE") ?? "").Split(':')
                    .Concat(new[] { "LC_ALL", "LC_MESSAGES", "LANG" }.Select(Environment.GetEnvironmentVariable));
                var tags = names.Where(n => !string.IsNullOrEmpty(n))
                    .Select(n => n.Split('.', '@')[0])
                    .Select(n => n == "C" || n == "POSIX" ? "en-US" : n.Replace('_', '-'))
                    .Distinct()
                    .ToList();
                return tags.Count > 0 ? tags : new List<string> { "en-US" };
            }
        }
    }
}

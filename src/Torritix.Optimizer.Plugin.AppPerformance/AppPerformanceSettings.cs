using Torritix.Obviria.Configuration;
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using Torritix.Enterprise.Client.Framework.Settings;
using System;

namespace RalveZa.Plugin.AppPerformance
{
    /// <summary>
    /// Holds values written back at runtime through the setters; the members of Settings below have
    /// getters only.
    /// </summary>
    internal sealed class PersistentSettings : Config<PersistentSettings>
    {
        //Used to store any non-persistent app performance settings that the user has to change. Currently used for Nvidia vsync
        //Other potential use cases is any settings that will eventually become persistent but are just not by default when app perf is first ran
        public static ConfigValue<string> LastNvidiaVSync { get => Get("", nameof(LastNvidiaVSync)); set => Set(value, nameof(LastNvidiaVSync)); }
        public static ConfigValue<string> LastAtiVSync { get => Get("", nameof(LastAtiVSync)); set => Set(value, nameof(LastAtiVSync)); }
        /// <summary>
        /// Defaults to an empty array, not null.
        /// </summary>
        public static ConfigValue<string[]> NewScoreGuids { get => Get(new string[] { }, nameof(NewScoreGuids)); set => Set(value, nameof(NewScoreGuids)); }
    }

    internal sealed class Settings : Config<Settings>
    {

        /// <summary>
        /// The default limit is 5 learning applications.
        /// </summary>
        public static ConfigItem<int> MaximumLearningApplication => Get(5, new SettingsMetadata("Maximum of the learning applications"));


        public static ConfigItem<int> LowestApplicationPriority => Get(100, new SettingsMetadata("Lowest priority of the learning applications"));

        /// <summary>
        /// Smaller numbers rank higher: 1 is the highest priority and 100 the lowest.
        /// </summary>
        public static ConfigItem<int> HighestApplicationPriority => Get(1, new SettingsMetadata("Highest priority of the learning applications."));

        /// <summary>
        /// The property is expression-bodied, so every read queries the active profiles again to
        /// build the default.
        /// </summary>
        public static ConfigItem<int> ActiveProfileCount => Get(ProfileController.Instance.GetActiveProfiles().Count, new SettingsMetadata("Count of active profiles"));

        /// <summary>
        /// To get and set the AppPerformance state
        /// 
        /// true -> Turn On
        /// false -> Turn Off
        /// </summary>
        public static ConfigItem<bool> State => Get(true, new SettingsMetadata("State of AppPerformance", new string[] { bool.TrueString, bool.FalseString }, false, false, false));

    }
}

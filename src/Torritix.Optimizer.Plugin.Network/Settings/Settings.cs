/*
 * Declares the network plugin's configuration items as static properties. Each getter calls the
 * inherited Get with four things: a default value, a SettingsMetadata built with a description,
 * two null arguments, and a key string that matches the property name. The items fall into three
 * groups: user switches for toasts and telemetry event types, size limits for one log file and
 * four CSV files, and a region of internal cache items that hold plugin state as strings, bools
 * and an int. SettingsLocalization sits alongside and supplies no localized text.
 */
namespace NetworkPlugin.Settings
{
    using Torritix.Obviria.Configuration;
    using Torritix.Enterprise.Client.Framework;
    using Torritix.Enterprise.Client.Framework.Settings;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Implements ISettingsLocalization with no entries, so whatever settings name is asked for,
    /// the caller receives null instead of a LocalizedSettingsItem.
    /// </summary>
    internal sealed class SettingsLocalization : ISettingsLocalization
    {
        public LocalizedSettingsItem Get(RalveZa.Contract.Settings.SettingsName name)
        {
            return null;
        }
    }

    /// <summary>
    /// Example of providing Settigns UI Items.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Example Plugin.")]
    internal sealed class Settings : Config<Settings>
    {
        /// <summary>
        /// Starts false, so each !Advanced2 argument below passes true while it keeps that value.
        /// It is the fourth metadata argument in every item except TelemetryTimerIntervalHours,
        /// which passes a literal true in that place instead.
        /// </summary>
        private static bool Advanced2 = false;

        /* Settings in ConsoleUI */
        /// <summary>
        /// Settings to Allow/Disallow Plugin to send Toast Notifications
        /// </summary>
        public static ConfigItem<bool> EnableToasting
        {
            get
            {
                // Defaults to enabled. The choice strings True and False match what bool.ToString
                // produces, so the stored value and the offered values line up.
                return Get<bool>(true, new SettingsMetadata("Allow this plugin to send toasts when true", new string[] { "True", "False" }, false, !Advanced2, false), null, null, "EnableToasting");
            }

        }

        /// <summary>
        /// Telemetry Timer Interval in Hours
        /// </summary>
        public static ConfigItem<uint> TelemetryTimerIntervalHours
        {
            get
            {
                // The default comes from a constant on Network rather than a literal. This item
                // uses the shorter four-argument SettingsMetadata form with a null choice list and
                // a literal true as its fourth argument.
                return Get<uint>(Network.DEFAULT_TelemetryTimerIntervalHours,
                                new SettingsMetadata("Hourly interval of periodic Telemetry posts", null, false, true),
                                null, null, "TelemetryTimerIntervalHours");
            }
        }
        /// <summary>
        /// Enable Sending AP Connection Telemetry ComplexEvents
        /// </summary>
        public static ConfigItem<bool> TelemetrySendAPConnectionEvents
        {
            get
            {
                // This and the next two items follow one pattern: each telemetry event type
                // defaults to true and has its own key, so each type can be turned off without
                // touching the others.
                return Get<bool>(true,
                                 new SettingsMetadata("Enable Sending of AP Connection Telemetry ComplexEvents", new string[] { "True", "False" }, false, !Advanced2, false),
                                 null, null, "TelemetrySendAPConnectionEvents");
            }
        }
        /// <summary>
        /// Enable Sending AP AutoSwitch Telemetry ComplexEvents
        /// </summary>
        public static ConfigItem<bool> TelemetrySendAutoSwitchEvents
        {
            get
            {
                // Defaults to true with the same True/False choices as the connection events item.
                return Get<bool>(true,
                                 new SettingsMetadata("Enable Sending of AP AutoSwitch Telemetry ComplexEvents", new string[] { "True", "False" }, false, !Advanced2, false),
                                 null, null, "TelemetrySendAutoSwitchEvents");
            }
        }
        /// <summary>
        /// Enable Sending AP Network Performance Telemetry ComplexEvents
        /// </summary>
        public static ConfigItem<bool> TelemetrySendPerformanceDataEvents
        {
            get
            {
                // Defaults to true, like the other two event switches.
                return Get<bool>(true,
                                 new SettingsMetadata("Enable Sending of AP Network Performance Telemetry ComplexEvents", new string[] { "True", "False" }, false, !Advanced2, false),
                                 null, null, "TelemetrySendPerformanceDataEvents");
            }
        }

        /// <summary>
        /// LogFileSizeMB -- 0 means don't create a log file.   
        /// Rollover is not implemented.  
        /// When the log file gets this big, we stop logging.   
        /// </summary>
        public static ConfigItem<uint> TelemetryLogFileSizeMB
        {

            get
            {
                // Defaults to 1. Interpolated strings such as $"{5}" just produce "5", so the
                // choice list reads 0, 1, 2, 5, 10, 20, 40, 80, 100, 200, 500, 1000, and the
                // default 1 is one of those twelve entries.
                return Get<uint>(1,
                                 new SettingsMetadata("Filesize Limit in MB for Network.log", new string[] { $"{0}", $"{1}", $"{2}", $"{5}", $"{10}", $"{20}", $"{40}", $"{80}", $"{100}", $"{200}", $"{500}", $"{1000}" }, false, !Advanced2, false),
                                null, null, "TelemetryLogFileSizeMB");
            }
        }

        /// <summary>
        /// LogFileSizeMB -- 0 means don't create a log file.   
        /// Rollover is not implemented.  
        /// When the log file gets this big, we stop logging.   
        /// </summary>
        public static ConfigItem<uint> TelemetryStreamCSVFileSizeMB
        {

            get
            {
                // Uses the same twelve-entry size list as TelemetryLogFileSizeMB, but defaults to
                // 0, the first entry of that list.
                return Get<uint>(0, //off by default
                                 new SettingsMetadata("Filesize Limit in MB for NetworkStreams.csv", new string[] { $"{0}", $"{1}", $"{2}", $"{5}", $"{10}", $"{20}", $"{40}", $"{80}", $"{100}", $"{200}", $"{500}", $"{1000}" }, false, !Advanced2, false),
                                null, null, "TelemetryStreamCSVFileSizeMB");
            }
        }
        /// <summary>
        /// LogFileSizeMB -- 0 means don't create a log file.   
        /// Rollover is not implemented.  
        /// When the log file gets this big, we stop logging.   
        /// </summary>
        public static ConfigItem<uint> TelemetrySystemCSVFileSizeMB
        {

            get
            {
                // Defaults to 0, like the stream CSV limit. The size list is built again on each
                // access, along with the rest of the metadata.
                return Get<uint>(0, //off by default
                                 new SettingsMetadata("Filesize Limit in MB for NetworkSystem.csv", new string[] { $"{0}", $"{1}", $"{2}", $"{5}", $"{10}", $"{20}", $"{40}", $"{80}", $"{100}", $"{200}", $"{500}", $"{1000}" }, false, !Advanced2, false),
                                null, null, "TelemetrySystemCSVFileSizeMB");
            }
        }
        /// <summary>
        /// LogFileSizeMB -- 0 means don't create a log file.   
        /// Rollover is not implemented.  
        /// When the log file gets this big, we stop logging.   
        /// </summary>
        public static ConfigItem<uint> TelemetryConnectionsCSVFileSizeMB
        {

            get
            {
                // Defaults to 1, matching Network.log. The stream, system and performance CSV
                // limits all default to 0 instead.
                return Get<uint>(1,
                                 new SettingsMetadata("Filesize Limit in MB for NetworkConnections.csv", new string[] { $"{0}", $"{1}", $"{2}", $"{5}", $"{10}", $"{20}", $"{40}", $"{80}", $"{100}", $"{200}", $"{500}", $"{1000}" }, false, !Advanced2, false),
                                null, null, "TelemetryConnectionsCSVFileSizeMB");
            }
        }
        /// <summary>
        /// LogFileSizeMB -- 0 means don't create a log file.   
        /// Rollover is not implemented.  
        /// When the log file gets this big, we stop logging.   
        /// </summary>
        public static ConfigItem<uint> TelemetryPerformanceCSVFileSizeMB
        {

            get
            {
                // Defaults to 0, the same as the stream and system CSV limits.
                return Get<uint>(0, //off by default
                                 new SettingsMetadata("Filesize Limit in MB for NetworkPerformance.csv", new string[] { $"{0}", $"{1}", $"{2}", $"{5}", $"{10}", $"{20}", $"{40}", $"{80}", $"{100}", $"{200}", $"{500}", $"{1000}" }, false, !Advanced2, false),
                                null, null, "TelemetryPerformanceCSVFileSizeMB");
            }
        }
        #region Settings Cache
        /// <summary>
        /// Held as a string whose default is the text "0", not as a number. It has a null choice
        /// list, so no values are offered alongside it.
        /// </summary>
        public static ConfigItem<string> CacheOfLastDBID
        {
            get
            {
                return Get<string>("0", new SettingsMetadata("internal setting cache", null, false, !Advanced2, false), null, null, "CacheOfLastDBID");
            }
        }
        public static ConfigItem<string> CacheOfTrafficPriority
        {
            get
            {
                // The default is a JSON-style array text ordering Conference, Streaming, Cloud.
                // The six choices are all the orderings of those three names (3 × 2 × 1 = 6), so
                // any priority order can be stored as one of the listed strings.
                return Get<string>("[\"Conference\",\"Streaming\",\"Cloud\"]",
                                                        new SettingsMetadata("internal setting cache", new string[] { "[\"Conference\",\"Streaming\",\"Cloud\"]",
                                                                                                                                             "[\"Conference\",\"Cloud\",\"Streaming\"]",
                                                                                                                                             "[\"Streaming\",\"Conference\",\"Cloud\"]",
                                                                                                                                             "[\"Streaming\",\"Cloud\",\"Conference\"]",
                                                                                                                                             "[\"Cloud\",\"Streaming\",\"Conference\"]",
                                                                                                                                             "[\"Cloud\",\"Conference\",\"Streaming\"]" }, false, !Advanced2, false),
                                                        null, null, "CacheOfTrafficPriority");
            }
        }

        public static ConfigItem<bool> CacheOfNetworkState
        {
            get
            {
                // Defaults to true. Among the bool cache items, only CacheOfOptimizeTraffic below
                // starts at false.
                return Get<bool>(true,
                                 new SettingsMetadata("internal setting cache", new string[] { "True", "False" }, false, !Advanced2, false),
                                null, null, "CacheOfNetworkState");
            }
        }
        public static ConfigItem<bool> CacheOfOptimizeTraffic
        {
            get
            {
                // Defaults to false, unlike the other bool cache items in this region.
                return Get<bool>(false,
                                 new SettingsMetadata("internal setting cache", new string[] { "True", "False" }, false, !Advanced2, false),
                                null, null, "CacheOfOptimizeTraffic");
            }
        }

        public static ConfigItem<bool> CacheOfConferenceBandwidthPerformance
        {
            get
            {
                // Defaults to true, with the same True/False choice strings as the other bool
                // items.
                return Get<bool>(true,
                                 new SettingsMetadata("internal setting cache", new string[] { "True", "False" }, false, !Advanced2, false),
                                null, null, "CacheOfConferenceBandwidthPerformance");
            }
        }
        public static ConfigItem<bool> CacheOfNetworkAutoSwitch
        {
            get
            {
                // Defaults to true. The key stays separate from the telemetry switch
                // TelemetrySendAutoSwitchEvents, so the two values are stored independently.
                return Get<bool>(true,
                                 new SettingsMetadata("internal setting cache", new string[] { "True", "False" }, false, !Advanced2, false),
                                null, null, "CacheOfNetworkAutoSwitch");
            }
        }

        public static ConfigItem<string> CacheOfGetAPSwitchGainInfoTo
        {
            get
            {
                // Starts empty and has a null choice list, as does the From item that follows.
                return Get<string>("",
                                                        new SettingsMetadata("internal setting cache", null, false, !Advanced2, false),
                                                        null, null, "CacheOfGetAPSwitchGainInfoTo");
            }
        }
        public static ConfigItem<string> CacheOfGetAPSwitchGainInfoFrom
        {
            get
            {
                // Same shape as the To item: an empty string default, no choice list, and its own
                // key.
                return Get<string>("",
                                                        new SettingsMetadata("internal setting cache", null, false, !Advanced2, false),
                                                        null, null, "CacheOfGetAPSwitchGainInfoFrom");
            }
        }
        public static ConfigItem<int> CacheOfGetAPSwitchGainInfoGain
        {
            get
            {
                // Typed int rather than the uint used by the size limits, so negative values fit.
                // The default is 0 and there is no choice list.
                return Get<int>(0,
                                 new SettingsMetadata("Filesize Limit in MB for NetworkPerformance.csv", null, false, !Advanced2, false),
                                null, null, "CacheOfGetAPSwitchGainInfoGain");
            }
        }
        #endregion
    }
}

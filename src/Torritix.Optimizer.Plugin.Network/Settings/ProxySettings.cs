/*
 * Exposes the network optimization service's settings to a settings framework as a fixed array of
 * named items. Each item pairs a setter, a getter and descriptive metadata. Setters go through
 * ProxySetSetting, which forwards the value to the external service and turns thrown exceptions
 * into failure results, while getters call the service directly. Two registry flags are read once,
 * when the class is first used, and cached in static fields that feed a metadata argument on most
 * items; a third registry flag is read fresh on every call. Each registry reader falls back to
 * false when a key or value is missing or cannot be read.
 */
using System;
using System.Collections.Generic;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using NetworkPlugin.External;
using Microsoft.Win32;

namespace NetworkPlugin.Settings
{
    /// <summary>
    /// Holds only static members and keeps no reference to the service; the service is reached
    /// through the delegate handed to Create.
    /// </summary>
    class ProxySettings
    {
        /// <summary>
        /// Computed once by the static initializer, so a later change to the registry value is seen
        /// only in a new process or application domain. Create passes its negation as the fourth
        /// SettingsMetadata argument on most items, so setting the registry value flips that
        /// argument for all of them at once.
        /// </summary>
        private static bool Advanced = AdvancedCommandsEnabled();

        /// <summary>
        /// Also cached at type initialization. Unlike Advanced it is internal, so other code can
        /// read it. In Create it supplies the fourth metadata argument of AutoSwitch alone, and it
        /// is not negated there.
        /// </summary>
        internal static bool HeadlessMode = HeadlessDOModeEnabled();

        /// <summary>
        /// Shared write path for every setter built in Create. The value arrives already converted
        /// by the calling lambda and is forwarded as an object under the given service key, which
        /// can differ from the name the item is exposed under.
        /// </summary>
        private static Result ProxySetSetting<T>(Func<ExternalService> getExternalService, string settingName, object value)
        {
            try
            {
                // The delegate is invoked on every write, so the service is looked up at call time
                // rather than when Create built the array. An exception thrown while obtaining it
                // is handled like one thrown by the write itself.
                getExternalService().SetSettingValue(settingName, value);
            }
            catch (PluginSettingException exception)
            {
                // A rejection signalled by the plugin keeps its own fail code. The exception
                // message is wrapped for display alongside it.
                return SettingsChangeResult.Fail(exception.GetFailCode(), new DisplayableValue<string>(exception.Message));
            }
            catch (Exception exception)
            {
                // Every other exception is reported under the generic platform-specific code. This
                // clause must follow the PluginSettingException clause, because the language
                // rejects a catch for a base type placed before a catch for a type derived from
                // it.
                return SettingsChangeResult.Fail(FailCode.PlatformSpecificFailure, new DisplayableValue<string>(exception.Message));
            }

            // Reached only when neither the lookup nor the write threw; nothing is read back to
            // confirm what was stored.
            return SettingsChangeResult.Success();
        }

        /// <summary>
        /// Builds a new array on each call, and every lambda captures getExternalService. The
        /// cached Advanced and HeadlessMode values are copied into the metadata at this point.
        /// Getters have no try block, so their exceptions reach whoever invokes them. Items
        /// described as read-only still get a setter that goes to the service, so any refusal has
        /// to come from the service throwing, which ProxySetSetting turns into a failure result.
        /// </summary>
        public static ProxySettingsItem[] Create(Func<ExternalService> getExternalService)
        {
            // Exposed names usually equal the service keys, but several don't:
            // DynamicBandwidthDetection uses DBWMEnable, the four list items ending in Json drop
            // that suffix, and InspectWifiLink maps to TestWifiLink. Renaming a key therefore
            // means changing both lambdas of its item. Each AsString item shares its key with a
            // numeric item: "100" parses to 100. Casts and UInt32.Parse run in the lambda before
            // ProxySetSetting's try, so "abc" or "-1" throws to the caller instead of producing a
            // failure result.
            return new ProxySettingsItem[]
            {
                new ProxySettingsItem(new SettingsName("ServiceAvailable"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "ServiceAvailable", value),
                                              () => getExternalService().GetSettingValue<bool>("ServiceAvailable"),
                                              new SettingsMetadata("This is True if ExpressConnect Network and AP Selection Services are available",new string[]{"True", "False"}, true, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("State"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "State", value),
                                              () => getExternalService().GetSettingValue<bool>("State"),
                                              new SettingsMetadata("Enable or disable network optimization",new string[]{"True", "False"}, false, false, false)),
                new ProxySettingsItem(new SettingsName("AutoSwitch"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "AutoSwitch", value),
                                              () => getExternalService().GetSettingValue<bool>("AutoSwitch"),
                                              new SettingsMetadata("Automatically detect and switch to the best network within range", new string[] { "True", "False" }, false, HeadlessMode, false)),
                new ProxySettingsItem(new SettingsName("OptimizeTraffic"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "OptimizeTraffic", value),
                                              () => getExternalService().GetSettingValue<bool>("OptimizeTraffic"),
                                              new SettingsMetadata("Prioritize network traffic based on user needs",new string[]{"True", "False"}, false, false, false)),
                new ProxySettingsItem(new SettingsName("BWCEnable"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "BWCEnable", value),
                                              () => getExternalService().GetSettingValue<bool>("BWCEnable"),
                                              new SettingsMetadata("Read-only: BWC Enable flag", new string[]{"True", "False"}, true, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("DynamicBandwidthDetection"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "DBWMEnable", value),
                                              () => getExternalService().GetSettingValue<bool>("DBWMEnable"),
                                              new SettingsMetadata("Automatically detect network bandwidth for optimizing network traffic",new string[]{"True", "False"}, true, false, false)),
                new ProxySettingsItem(new SettingsName("RTAudioDetect"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "RTAudioDetect", value),
                                              () => getExternalService().GetSettingValue<bool>("RTAudioDetect"),
                                              new SettingsMetadata("Read-only: RealTime Audio Detection Enable flag", new string[]{"True", "False"}, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("APSEnable"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "APSEnable", value),
                                              () => getExternalService().GetSettingValue<bool>("APSEnable"),
                                              new SettingsMetadata("Read-only: AP Selection service Enable flag", new string[]{"True", "False"}, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("DBWMProbeMonthBudgetMB"),
                                              (value) => ProxySetSetting<UInt32>(getExternalService, "DBWMProbeMonthBudgetMB", (UInt32) value),
                                              () => getExternalService().GetSettingValue<UInt32>("DBWMProbeMonthBudgetMB"),
                                              new SettingsMetadata("DBWM Monthly Probe Budget in MB (0 = disable budgeting, 100 is typical)",
                                                                         null, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("DBWMProbeMonthBudgetMBAsString"),
                                              (value) => ProxySetSetting<UInt32>(getExternalService, "DBWMProbeMonthBudgetMB", UInt32.Parse(value.ToString())),
                                              () => getExternalService().GetSettingValue<UInt32>("DBWMProbeMonthBudgetMB").ToString(),
                                              new SettingsMetadata(
                                                  "DBWM Monthly Probe Budget in MB AS STRING PARAMETER (\"0\" = disable budgeting, \"100\" is typical)",
                                                  null, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("ConferenceBandwidthPerformance"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "ConferenceBandwidthPerformance", value),
                                              () => getExternalService().GetSettingValue<bool>("ConferenceBandwidthPerformance"),
                                              new SettingsMetadata("Give maximum bandwidth to the conference app in use",new string[]{"True", "False"}, false, false, false)),
                new ProxySettingsItem(new SettingsName("NonConferenceAppsBandwidthLimit"),
                                              (value) => ProxySetSetting<UInt32>(getExternalService, "NonConferenceAppsBandwidthLimit", (UInt32) value),
                                              () => getExternalService().GetSettingValue<UInt32>("NonConferenceAppsBandwidthLimit"),
                                              new SettingsMetadata("Bandwidth limit for non-conference app BW setting when giving maximum bandwidth to the conference app in use",
                                                                      null, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("NonConferenceAppsBandwidthLimitAsString"),
                                              (value) => ProxySetSetting<UInt32>(getExternalService, "NonConferenceAppsBandwidthLimit", UInt32.Parse(value.ToString())),
                                              () => getExternalService().GetSettingValue<UInt32>("NonConferenceAppsBandwidthLimit").ToString(),
                                              new SettingsMetadata(
                                                  "Bandwidth limit for non-conference app BW setting when giving maximum bandwidth to the conference app in use",
                                                  null, false, !Advanced, false)),

                new ProxySettingsItem(new SettingsName("NumberWifiAdapters"),
                                              (value) => ProxySetSetting<UInt64>(getExternalService, "NumberWifiAdapters", (UInt64) value),
                                              () => getExternalService().GetSettingValue<UInt64>("NumberWifiAdapters"),
                                              new SettingsMetadata("Number of supported Wifi Adapters found",
                                                                      null, true, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("SystemGuid"),
                                              (value) => ProxySetSetting<String>(getExternalService, "SystemGuid", value),
                                              () => getExternalService().GetSettingValue<String>("SystemGuid"),
                                              new SettingsMetadata("SystemGuid string",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("SSIDPreferredList"),
                                              (value) => ProxySetSetting<String>(getExternalService, "SSIDPreferredList", value),
                                              () => getExternalService().GetSettingValue<String>("SSIDPreferredList"),
                                              new SettingsMetadata("Get returns the AllowListJson value.\nSet accepts serialized json array to be set into AllowlistJson or \"[]\" to clear AllowlistJson.",
                                                                      null, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("SSIDWithinRangeList"),
                                              (value) => ProxySetSetting<String>(getExternalService, "SSIDWithinRangeList", value),
                                              () => getExternalService().GetSettingValue<String>("SSIDWithinRangeList"),
                                              new SettingsMetadata("Same as Network.SSIDPreferredList but only listing networks that are currently in range",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("SSIDOutOfRangeList"),
                                              (value) => ProxySetSetting<String>(getExternalService, "SSIDOutOfRangeList", value),
                                              () => getExternalService().GetSettingValue<String>("SSIDOutOfRangeList"),
                                              new SettingsMetadata("Same as Network.SSIDPreferredList but only listing networks that are currently not in range",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("AdapterName"),
                                              (value) => ProxySetSetting<String>(getExternalService, "AdapterName", value),
                                              () => getExternalService().GetSettingValue<String>("AdapterName"),
                                              new SettingsMetadata("Wifi Adapter Name string",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("AdapterDescription"),
                                              (value) => ProxySetSetting<String>(getExternalService, "AdapterDescription", value),
                                              () => getExternalService().GetSettingValue<String>("AdapterDescription"),
                                              new SettingsMetadata("Wifi Adapter Description string",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("AdapterMac"),
                                              (value) => ProxySetSetting<String>(getExternalService, "AdapterMac", value),
                                              () => getExternalService().GetSettingValue<String>("AdapterMac"),
                                              new SettingsMetadata("Wifi Adapter MAC string",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("CurrentConnctionStatus"),
                                              (value) => ProxySetSetting<String>(getExternalService, "CurrentConnctionStatus", value),
                                              () => getExternalService().GetSettingValue<String>("CurrentConnctionStatus"),
                                              new SettingsMetadata("CurrentConnctionStatus string",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("CurrentNetwork"),
                                              (value) => ProxySetSetting<String>(getExternalService, "CurrentNetwork", value),
                                              () => getExternalService().GetSettingValue<String>("CurrentNetwork"),
                                              new SettingsMetadata("A string describing the current network in the format: ssid [Channel #]",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("CurrentNetworkSsid"),
                                              (value) => ProxySetSetting<String>(getExternalService, "CurrentNetworkSsid", value),
                                              () => getExternalService().GetSettingValue<String>("CurrentNetworkSsid"),
                                              new SettingsMetadata("ssid of the current connection",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("CurrentNetworkBssid"),
                                              (value) => ProxySetSetting<String>(getExternalService, "CurrentNetworkBssid", value),
                                              () => getExternalService().GetSettingValue<String>("CurrentNetworkBssid"),
                                              new SettingsMetadata("bssid of the current connection",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("SuggestedNetworkSsid"),
                                              (value) => ProxySetSetting<String>(getExternalService, "SuggestedNetworkSsid", value),
                                              () => getExternalService().GetSettingValue<String>("SuggestedNetworkSsid"),
                                              new SettingsMetadata("The current suggested network's ssid",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("SuggestedNetworkBssid"),
                                              (value) => ProxySetSetting<String>(getExternalService, "SuggestedNetworkBssid", value),
                                              () => getExternalService().GetSettingValue<String>("SuggestedNetworkBssid"),
                                              new SettingsMetadata("The current suggested network's bssid",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("ConnectedLinkRateTX"),
                                              (value) => ProxySetSetting<UInt64>(getExternalService, "ConnectedLinkRateTX", (UInt64) value),
                                              () => getExternalService().GetSettingValue<UInt64>("ConnectedLinkRateTX"),
                                              new SettingsMetadata("The connected Link Rate Transmit in Kbps",
                                                                      null, true, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("ConnectedLinkRateRX"),
                                              (value) => ProxySetSetting<UInt64>(getExternalService, "ConnectedLinkRateRX", (UInt64) value),
                                              () => getExternalService().GetSettingValue<UInt64>("ConnectedLinkRateRX"),
                                              new SettingsMetadata("The connected Link Rate Receive in Kbps",
                                                                      null, true, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("ScoreDifferentialThreshold"),
                                              (value) => ProxySetSetting<UInt64>(getExternalService, "ScoreDifferentialThreshold", (UInt64) value),
                                              () => getExternalService().GetSettingValue<UInt64>("ScoreDifferentialThreshold"),
                                              new SettingsMetadata("APS Score Differential Threshold",
                                                                      null, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("LatchToPrivate"),
                                              (value) => ProxySetSetting<bool>(getExternalService, "LatchToPrivate", value),
                                              () => getExternalService().GetSettingValue<bool>("LatchToPrivate"),
                                              new SettingsMetadata("APS Latch To Private flag", new string[]{"True", "False"}, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("ScanInterval"),
                                              (value) => ProxySetSetting<UInt64>(getExternalService, "ScanInterval", (UInt64) value),
                                              () => getExternalService().GetSettingValue<UInt64>("ScanInterval"),
                                              new SettingsMetadata("APS Wifi Scan Interval in seconds",
                                                                      null, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("ScoreDiffPercentage"),
                                              (value) => ProxySetSetting<int>(getExternalService, "ScoreDiffPercentage", (int) value),
                                              () => getExternalService().GetSettingValue<int>("ScoreDiffPercentage"),
                                              new SettingsMetadata("APS Score Differential Percentage (0-100) increase required for AP suggestion",
                                                                      null, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("HardwareUpgradeList"),
                                              (value) => ProxySetSetting<String>(getExternalService, "HardwareUpgradeList", value),
                                              () => getExternalService().GetSettingValue<String>("HardwareUpgradeList"),
                                              new SettingsMetadata("Strings (newline separated) that describe recommended hardware upgrades",
                                                                      null, true, !Advanced, true)),
                new ProxySettingsItem(new SettingsName("CandidatesListJson"),
                                              (value) => ProxySetSetting<String>(getExternalService, "CandidatesList", value),
                                              () => getExternalService().GetSettingValue<String>("CandidatesList"),
                                              new SettingsMetadata("APS candidate AP List as JSON string",
                                                                      null, true, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("NonCandidatesListJson"),
                                              (value) => ProxySetSetting<String>(getExternalService, "NonCandidatesList", value),
                                              () => getExternalService().GetSettingValue<String>("NonCandidatesList"),
                                              new SettingsMetadata("APS non-candidate AP List as JSON string",
                                                                      null, true, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("DenylistJson"),
                                              (value) => ProxySetSetting<String>(getExternalService, "Denylist", value),
                                              () => getExternalService().GetSettingValue<String>("Denylist"),
                                              new SettingsMetadata("APS Denylist as JSON string",
                                                                      null, false, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("AllowlistJson"),
                                              (value) => ProxySetSetting<String>(getExternalService, "Allowlist", value),
                                              () => getExternalService().GetSettingValue<String>("Allowlist"),
                                              new SettingsMetadata("APS Allowlist as JSON string representing array of string containing allowed SSIDs",
                                                                      null, false, !Advanced, false)),

                new ProxySettingsItem(new SettingsName("TrafficPriority"),
                                              (value) => ProxySetSetting<String>(getExternalService, "TrafficPriority", value),
                                              () => getExternalService().GetSettingValue<String>("TrafficPriority"),
                                              new SettingsMetadata("A serialized json array containing these names: [\"Conference\",\"Streaming\",\"Cloud\"].\n" +
                                                      "\t\tTo Set, provide either the entire array (escaped quotation marks), or\n" +
                                                      "\t\ta single name (no json markings) of the 3 listed, which will cause that name to be moved to top of the list.",
                                                                      null, false, !Advanced, false)),


                new ProxySettingsItem(new SettingsName("ReportBWC"),
                                              (value) => ProxySetSetting<String>(getExternalService, "ReportBWC", value),
                                              () => getExternalService().GetSettingValue<String>("ReportBWC"),
                                              new SettingsMetadata("Provides a text report of current Bandwidth Control status",
                                                                      null, true, !Advanced, false)),

                new ProxySettingsItem(new SettingsName("OutdatedRouterWiFi"), 
                                              (value) => ProxySetSetting<bool>(getExternalService, "OutdatedRouterWiFi", value),
                                              () => getExternalService().GetSettingValue<bool>("OutdatedRouterWiFi"),
                                              new SettingsMetadata("Is router Wi-Fi technology outdated compared to client device?", new string[]{"True", "False"}, true, false, true)),

                new ProxySettingsItem(new SettingsName("TelemetryDataSummaryJson"),
                                              (value) => ProxySetSetting<String>(getExternalService, "TelemetryDataSummaryJson", value),
                                              () => getExternalService().GetSettingValue<String>("TelemetryDataSummaryJson"),
                                              new SettingsMetadata("Get only: a serialized json object containing a summary of some key Network Traffic Optimization statistics.",
                                                                      null, true, !Advanced, false)),
                new ProxySettingsItem(new SettingsName("TelemetryDataSummary"),
                                              (value) => ProxySetSetting<String>(getExternalService, "TelemetryDataSummary", value),
                                              () => getExternalService().GetSettingValue<String>("TelemetryDataSummary"),
                                              new SettingsMetadata("Get only: a summary report of some key Network Traffic Optimization statistics.",
                                                                      null, true, !Advanced, false)),

                new ProxySettingsItem(new SettingsName("InspectWifiLink"),
                                              (value) => ProxySetSetting<String>(getExternalService, "TestWifiLink", value),
                                              () => getExternalService().GetSettingValue<String>("TestWifiLink"),
                                              new SettingsMetadata("Get Wireless Adapter status and perform a link test if connected to an AP",
                                                                      null, true, !Advanced, false)),



            }; ;
        }

        // Return true if advanced commands are enabled in the registry.
        internal static bool AdvancedCommandsEnabled()
        {
            // Starts as null so that the cleanup after the try can tell whether the final key was
            // opened, including when an exception struck partway through.
            RegistryKey myKey = null;

            // Any exception in the lookup, such as a SecurityException when the key may not be
            // read, is swallowed and the method returns false.
            try
            {
                // OpenSubKey opens the key read-only and returns null for a subkey that doesn't
                // exist. If an intermediate level is missing, the next chained call throws
                // NullReferenceException, which the catch turns into false. The null test below
                // therefore only covers the last level.
                myKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("CalviVel").OpenSubKey("ExpressConnect");
                if (myKey != null)
                {
                    // GetValue returns null when the value name is absent, which leads to false.
                    Object result = myKey.GetValue("Advanced");
                    if (result != null)
                    {
                        // Convert.ToInt32 accepts a DWORD as well as a numeric string, so both 1
                        // and "1" enable the flag. Any other number, such as 0 or 2, gives false.
                        // A non-numeric string throws FormatException, which also ends in false.
                        Int64 enabled = Convert.ToInt32(result);
                        // Closed here because the early return just below skips the cleanup at the
                        // end of the method.
                        myKey.Close();

                        if (enabled == 1)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Logs to the console only; the exception itself is discarded and control falls
                // through to the cleanup and the false result.
                Console.WriteLine("AdvancedCommandsEnabled: false");
            }

            // Reached on every path that did not return true: value absent, value not equal to 1,
            // or an exception after the key was opened.
            if (myKey != null)
            {
                myKey.Close();
            }

            // The result for every case except a value that converts to exactly 1.
            return false;
        }


        /// <summary>
        /// Reads a headless-mode policy value from a different registry path than the other two
        /// readers. It follows the same open, read, close and fall-back-to-false pattern as
        /// AdvancedCommandsEnabled, but it reads the value as text instead of a number.
        /// </summary>
        internal static bool HeadlessDOModeEnabled()
        {
            RegistryKey myKey = null;

            try
            {
                // Four levels are chained here, so a missing level other than the last throws and
                // ends in false, as in the other readers.
                myKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("Torritix").OpenSubKey("RalveZa").OpenSubKey("ConfigPolicy");
                if (myKey != null)
                {
                    // An absent value name gives null and therefore false, which leaves
                    // HeadlessMode off.
                    Object result = myKey.GetValue("HeadlessMode");
                    if (result != null)
                    {
                        // The cast needs a string value. A DWORD or a multi-string value makes it
                        // throw InvalidCastException, which the catch turns into false, so a
                        // numeric 1 does not turn this flag on.
                        String enabled = (String)result;
                        // Closed before the possible early return, which would skip the final
                        // cleanup.
                        myKey.Close();

                        // Any string other than "false", in any letter case, counts as enabled:
                        // "False" and "FALSE" give false, while "true", "1" or "no" all give true.
                        if (enabled.ToLower() != "false")
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception is written to the console and discarded; the method then returns
                // false.
                Console.WriteLine("AdvancedCommandsEnabled: false");
            }

            // Releases an opened key on the paths that fall through to false.
            if (myKey != null)
            {
                myKey.Close();
            }

            // A missing path, a missing value, a non-string value and the text false all end here.
            return false;
        }


        /// <summary>
        /// Reads another flag from the same registry key as AdvancedCommandsEnabled, with the same
        /// rule: only a value that converts to exactly 1 gives true. Unlike the other two readers,
        /// its result is not cached in a static field here, so each call reads the registry again
        /// and sees the current value.
        /// </summary>
        internal static bool FlushToTorritixOnActivate()
        {
            RegistryKey myKey = null;

            try
            {
                // Same chained lookup as in AdvancedCommandsEnabled; a missing intermediate level
                // throws and ends in false.
                myKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("CalviVel").OpenSubKey("ExpressConnect");
                if (myKey != null)
                {
                    // An absent value name yields null and therefore false.
                    Object result = myKey.GetValue("FlushToTorritixOnActivate");
                    if (result != null)
                    {
                        // A DWORD 1 or the string "1" gives true. A value of 0, any other number,
                        // or a non-numeric string (which throws FormatException) gives false.
                        Int64 enabled = Convert.ToInt32(result);
                        // Closed before the possible early return, which would skip the cleanup
                        // below.
                        myKey.Close();

                        if (enabled == 1)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Logs and discards the exception, then falls through to the false result.
                Console.WriteLine("FlushToTorritixOnActivate: false");
            }

            // Releases an opened key on every path that did not return true.
            if (myKey != null)
            {
                myKey.Close();
            }

            // Returned for a missing key or value, a value other than 1, and any exception during
            // the lookup.
            return false;
        }

    }
}

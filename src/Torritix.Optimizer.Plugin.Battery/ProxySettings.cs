/*
 * Publishes battery values as named proxy settings. A fixed list of eight descriptors becomes
 * ProxySettingsItem objects whose getter and setter lambdas route by setting name to one shared
 * BatteryController. The item array is built once during static initialization, after the
 * persistent settings file is configured. Items are included only if the controller returns BMU
 * data or an EPPID at that moment. Only ChargeMode can be written; every other name gets a
 * NotSupported failure from the setter.
 */
using System;
using System.Collections.Generic;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Battery;
using RalveZa.Contract.Settings;

namespace RalveZa.Plugin.Battery
{

    internal sealed class ProxySettings
    {
        /// <summary>
        /// Declared before ItemArray because static initializers run in textual order;
        /// CreateProxySettingsItemArray would otherwise see this field as null.
        /// </summary>
        private static BatteryController batteryController = new BatteryController();

        #region Other Settings
        /// <summary>
        /// Also must precede ItemArray for the same ordering reason. These names must match the
        /// string case labels in SetBatteryItem and GetBatteryItem.
        /// </summary>
        private static readonly List<ProxySettingItemProperty> _ProxySettingItemProperties = new List<ProxySettingItemProperty>
        {
            new ProxySettingItemProperty
            {
                SettingName = "LatestDiffTables",
                SupportedValues = new string[] { "TBD" },
                Description = "Returns latest Diff tables",
                IsReadOnly = false,
                IsInternal = true,
                IsLocked = false
            },
            new ProxySettingItemProperty
            {
                SettingName = "OldTable5Data",
                SupportedValues = new string[] { "TBD" },
                Description = "Returns Old Table5 data",
                IsReadOnly = false,
                IsInternal = true,
                IsLocked = false
            },
            new ProxySettingItemProperty
            {
                SettingName = "Table5Data",
                SupportedValues = new string[] { "TBD" },
                Description = "Returns Table5 data",
                IsReadOnly = false,
                IsInternal = true,
                IsLocked = false
            },
            new ProxySettingItemProperty
            {
                SettingName = "BMUData",
                SupportedValues = new string[] { "TBD" },
                Description = "Returns raw BMU data",
                IsReadOnly = false,
                IsInternal = true,
                IsLocked = false
            },
            new ProxySettingItemProperty
            {
                SettingName = "BMUDataTableDiffs",
                SupportedValues = new string[] { "TBD"},
                Description = "Returns BMD Data Diffs",
                IsReadOnly = false,
                IsInternal = true,
                IsLocked = false
            },
            new ProxySettingItemProperty
            {
                SettingName = "ChargeMode",
                SupportedValues = Enum.GetNames(typeof(ChargingModes)),
                Description = "Returns Charging Mode",
                IsReadOnly = false,
                IsInternal = true,
                IsLocked = false
            },
            new ProxySettingItemProperty
            {
                SettingName = "EPPID",
                SupportedValues = new string[] { "TBD" },
                Description = "Returns EPPID",
                IsReadOnly = false,
                IsInternal = true,
                IsLocked = false
            },
            new ProxySettingItemProperty
            {
                SettingName = "Batman3Version",
                SupportedValues = new string[] { "1", "2" },
                Description = "Returns Batman3 Version",
                IsReadOnly = false,
                IsInternal = true,
                IsLocked = false
            }
        };
        #endregion

        /// <summary>
        /// Computed once when the type is first used; BMU data and EPPID are not read again, so
        /// items left out then stay out.
        /// </summary>
        public static ProxySettingsItem[] ItemArray { get; } = CreateProxySettingsItemArray();

        private static ProxySettingsItem CreateProxySettingsItem(ProxySettingItemProperty proxySettingItemProperty)
        {
            // The lambdas capture the descriptor and pass its name on every call, so no controller
            // work happens until a value is read or written.
            ProxySettingsItem retObj = new ProxySettingsItem(new SettingsName(proxySettingItemProperty.SettingName),
                (value) => SetBatteryItem(proxySettingItemProperty.SettingName, value),
                () => GetBatteryItem(proxySettingItemProperty.SettingName),
                new SettingsMetadata(proxySettingItemProperty.Description, proxySettingItemProperty.SupportedValues, proxySettingItemProperty.IsReadOnly, proxySettingItemProperty.IsInternal, proxySettingItemProperty.IsLocked));
            return retObj;
        }

        private static ProxySettingsItem[] CreateProxySettingsItemArray()
        {
            // Runs before the two controller calls below, so the settings file is configured
            // first.
            if (!Battery.PersistentSettingsFileConfigured)
                Battery.ConfigurePersistentSettingsFile();

            string rawBMUData = batteryController.GetBMUData();
            string eppId = batteryController.GetEPPID();

            List<ProxySettingsItem> returnList = new List<ProxySettingsItem>();
            foreach (ProxySettingItemProperty proxySettingItemProperty in _ProxySettingItemProperties)
            {
                // EPPID is added when an EPPID was returned, and also, through the else branch,
                // when only BMU data was returned. Every other item is added only when BMU data is
                // non-empty, so with both empty the array is empty.
                if (proxySettingItemProperty.SettingName == "EPPID" && eppId != string.Empty)
                    returnList.Add(CreateProxySettingsItem(proxySettingItemProperty));
                else if (rawBMUData != string.Empty)
                    returnList.Add(CreateProxySettingsItem(proxySettingItemProperty));
            }

            return returnList.ToArray();
        }

        /// <summary>
        /// Only "ChargeMode" reaches the controller; every other name, known or unknown, gets a
        /// NotSupported failure result.
        /// </summary>
        private static Result SetBatteryItem(string itemName, object value)
        {
            switch (itemName)
            {
                case "ChargeMode":
                    return batteryController.SetChargeMode(value);
                default:
                    break;
            }

            return SettingsChangeResult.Fail(FailCode.NotSupported, new DisplayableValue<string>("Not implemented"));
        }

        /// <summary>
        /// Checks persistent settings configuration on every read, not only when the array is
        /// built. For an unknown name, the failure result object is returned as the value rather
        /// than thrown.
        /// </summary>
        private static object GetBatteryItem(string itemName)
        {
            if (!Battery.PersistentSettingsFileConfigured)
                Battery.ConfigurePersistentSettingsFile();

            switch (itemName)
            {
                case "LatestDiffTables":
                    return batteryController.GetLatestDiffTables();
                case "OldTable5Data":
                    return batteryController.GetOldTable5Data();
                case "Table5Data":
                    return batteryController.GetTable5Data();
                case "BMUData":
                    return batteryController.GetBMUData();
                case "BMUDataTableDiffs":
                    return batteryController.GetBMUDataTableDiffs();
                case "ChargeMode":
                    return batteryController.GetChargeMode();
                case "EPPID":
                    return batteryController.GetEPPID();
                case "Batman3Version":
                    return batteryController.GetBatman3Version();
                default:
                    break;
            }

            return SettingsChangeResult.Fail(FailCode.NotSupported, new DisplayableValue<string>("Not implemented"));
        }
    }

    /// <summary>
    /// Plain descriptor with no behavior; CreateProxySettingsItem copies its fields into
    /// SettingsName and SettingsMetadata.
    /// </summary>
    internal class ProxySettingItemProperty
    {
        public string SettingName { get; set; }
        public string[] SupportedValues { get; set; }
        public string Description { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsInternal { get; set; }
        public bool IsLocked { get; set; }
    }

}

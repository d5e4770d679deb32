/*
 * Builds, once, the list of settings items the plugin exposes. It probes each of the five BIOS
 * attributes in turn and adds an item only for those the platform supports. Each item pairs a
 * setting name with a setter and a getter that forward to BiosAttributeManager, plus metadata
 * listing the allowed values. The plugin passes this array to its proxy settings handler, and its
 * OnStart reports a hard dependency failure when the array is empty.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Contract = RalveZa.Contract;
using DCF = Torritix.Enterprise.Client.Framework;
using Settings = RalveZa.Contract.Settings;
using Logger = Torritix.Obviria.Logger;
using RalveZa.Plugin.BiosAttributes.DataModel;

namespace RalveZa.Plugin.BiosAttributes
{
#pragma warning disable CA1707
    internal sealed class ProxySettings
    {
        /// <summary>
        /// Holds only the supported attributes, in the order CpuCore, HyperThreading, NUMA,
        /// TurboBoost, CameraVisionSensing. It may be empty.
        /// </summary>
        public static DCF.Settings.ProxySettingsItem[] ProxySettingsItems { get; }
        /// <summary>
        /// The static constructor runs on first use of the class, so every probe below, BIOS reads
        /// included, happens at that moment and only once.
        /// </summary>
        static ProxySettings()
        {
            var list = new List<DCF.Settings.ProxySettingsItem>();
            // CpuCore must be probed before its metadata is built. The probe sets the legacy flag
            // and fills SupportedCpuCoreValues, which the metadata uses as its allowed values.
            if (BiosAttributeManager.IsBiosAttributeSupported(BiosAttributeName.CpuCore))
            {
                // The setter's (string) cast throws InvalidCastException for any non-null value
                // that is not a string. A value equal to the current reading returns success
                // without touching the BIOS.
                list.Add(new DCF.Settings.ProxySettingsItem(new Settings.SettingsName("Settings.CpuCore"),
                    (object value) =>
                    {
                        return BiosAttributeManager.SetBiosAttribute(BiosAttributeName.CpuCore, (string)value);
                    },
                    () =>
                    {
                        return BiosAttributeManager.GetBiosAttribute(BiosAttributeName.CpuCore);
                    },
                    new DCF.Settings.SettingsMetadata("Get or Set the number of Cpu cores",
                    BiosAttributeManager.SupportedCpuCoreValues, false, true, false)));
            }
            if (BiosAttributeManager.IsBiosAttributeSupported(BiosAttributeName.HyperThreading))
            {
                // For these token-backed settings the getter returns only Enabled or Disabled. The
                // setter treats Enabled or True, in any case, as enable and all other text as
                // disable.
                list.Add(new DCF.Settings.ProxySettingsItem(new Settings.SettingsName("Settings.HyperThreading"),
                    (object value) =>
                    {
                        return BiosAttributeManager.SetBiosAttribute(BiosAttributeName.HyperThreading, (string)value);
                    },
                    () =>
                    {
                        return BiosAttributeManager.GetBiosAttribute(BiosAttributeName.HyperThreading);
                    },
                    new DCF.Settings.SettingsMetadata("Enable or Disable HyperThreading",
                    new string[] { "Enabled", "Disabled" }, false, true, false)));
            }
            if (BiosAttributeManager.IsBiosAttributeSupported(BiosAttributeName.NUMA))
            {
                list.Add(new DCF.Settings.ProxySettingsItem(new Settings.SettingsName("Settings.NUMA"),
                    (object value) =>
                    {
                        return BiosAttributeManager.SetBiosAttribute(BiosAttributeName.NUMA, (string)value);
                    },
                    () =>
                    {
                        return BiosAttributeManager.GetBiosAttribute(BiosAttributeName.NUMA);
                    },
                    new DCF.Settings.SettingsMetadata("Enable or Disable NUMA",
                    new string[] { "Enabled", "Disabled" }, false, true, false)));
            }
            if (BiosAttributeManager.IsBiosAttributeSupported(BiosAttributeName.TurboBoost))
            {
                list.Add(new DCF.Settings.ProxySettingsItem(new Settings.SettingsName("Settings.TurboBoost"),
                    (object value) =>
                    {
                        return BiosAttributeManager.SetBiosAttribute(BiosAttributeName.TurboBoost, (string)value);
                    },
                    () =>
                    {
                        return BiosAttributeManager.GetBiosAttribute(BiosAttributeName.TurboBoost);
                    },
                    new DCF.Settings.SettingsMetadata("Enable or Disable TurboBoost",
                    new string[] { "Enabled", "Disabled" }, false, true, false)));
            }
            if (BiosAttributeManager.IsBiosAttributeSupported(BiosAttributeName.CameraVisionSensing))
            {
                // Camera vision sensing reads and writes the raw string of a named attribute. Its
                // getter therefore returns whatever text the BIOS reports, not a mapped Enabled or
                // Disabled.
                list.Add(new DCF.Settings.ProxySettingsItem(new Settings.SettingsName("Settings.CameraVisionSensing"),
                    (object value) =>
                    {
                        return BiosAttributeManager.SetBiosAttribute(BiosAttributeName.CameraVisionSensing, (string)value);
                    },
                    () =>
                    {
                        return BiosAttributeManager.GetBiosAttribute(BiosAttributeName.CameraVisionSensing);
                    },
                    new DCF.Settings.SettingsMetadata("Enable or Disable CameraVisionSensing",
                    new string[] { "Enabled", "Disabled" }, false, true, false)));
            }
            ProxySettingsItems = list.ToArray();
        }
    }
#pragma warning restore CA1707
}

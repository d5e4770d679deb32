/*
 * Builds the list of proxy settings the plugin exposes, each pairing a setting name with a setter,
 * a getter and display metadata. The setter and getter are lambdas that call the supplied factory
 * on every use, so they act on whichever service the plugin holds at that moment. Each passes its
 * own name to the service's SetSettingValue or GetSettingValue. Which items appear is fixed when
 * Create runs: AutoMute is included only if the controller reports it as supported at that moment.
 */
using System;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.Audio.Manager;
using System.Collections.Generic;

namespace RalveZa.Plugin.Audio.Settings
{
    /// <summary>   Proxy settings. </summary>
    internal class ProxySettings
    {
        public static ProxySettingsItem[] Create(Func<ExternalService> getExternalService)
        {
            List<ProxySettingsItem> settingsItems = new List<ProxySettingsItem>();
            // Getters request bool to match the boxed type GetSettingValue stores for flag names;
            // any other type would fail the unboxing cast.
            settingsItems.Add(new ProxySettingsItem(new SettingsName("Audio3D")
                                                        , value => getExternalService().SetSettingValue("Audio3D", value)
                                                        , () => getExternalService().GetSettingValue<bool>("Audio3D")
                                                        , new SettingsMetadata("Waves 3D Audio", new [] { "True", "False" })));

            // The getter turns the enum reading into its name, so the text matches the choices in
            // the metadata and what the setter parses; a number with no defined member gives a
            // null name.
            settingsItems.Add(new ProxySettingsItem(new SettingsName("Environment")
                                                        , value => getExternalService().SetSettingValue("Environment", value)
                                                        , () => Enum.GetName(typeof(TorvoRia.DOEnvironmentProfile), (TorvoRia.DOEnvironmentProfile)getExternalService().GetSettingValue<TorvoRia.DOEnvironmentProfile>("Environment"))
                                                        , new SettingsMetadata("Environment Profile", new [] { "QuietRoom", "NoisyOffice", "MultipleVoices", "RecordingStudio" })));

            // ExternalService has no write branch for IsNXOSEnabled, nor for either effect-support
            // item below, so these setters return a failure result.
            settingsItems.Add(new ProxySettingsItem(new SettingsName("IsNXOSEnabled")
                                                        , value => getExternalService().SetSettingValue("IsNXOSEnabled", value)
                                                        , () => getExternalService().GetSettingValue<bool>("IsNXOSEnabled")
                                                        , new SettingsMetadata("Is NX over Speaker Enabled", new [] { "True", "False"}, true, false, false)));

            // Values are in display sense, where True shows the dialog; the service inverts them
            // for the controller.
            settingsItems.Add(new ProxySettingsItem(new SettingsName("JackNotification")
                                      , value => getExternalService().SetSettingValue("JackNotification", value)
                                      , () => getExternalService().GetSettingValue<bool>("JackNotification")
                                      , new SettingsMetadata("Pop jack windows when new device is connected", new[] { "True", "False" })));

            //  The meta data for render effect support.
            //
            settingsItems.Add(new ProxySettingsItem(new SettingsName("IsRenderEffectSupported")
                                                        , value => getExternalService().SetSettingValue("IsRenderEffectSupported", value)
                                                        , () => getExternalService().GetSettingValue<bool>("IsRenderEffectSupported")
                                                        , new SettingsMetadata("Is render effect support on the device", isReadOnly: true)));

            //  The meta data for capture effect support.
            //
            settingsItems.Add(new ProxySettingsItem( new SettingsName("IsCaptureEffectSupported")
                                                       , value => getExternalService().SetSettingValue("IsCaptureEffectSupported", value)
                                                       , () => getExternalService().GetSettingValue<bool>("IsCaptureEffectSupported")
                                                       , new SettingsMetadata("Is capture effect support on the device", isReadOnly: true)));

            // Checked only once; if the service is uninitialized at this point, the read is false
            // and AutoMute is left out of the returned array.
            if (getExternalService().GetSettingValue<bool>("IsAutoMuteSupported"))
            {
                settingsItems.Add(new ProxySettingsItem(new SettingsName( "AutoMute")
                                                          , value => getExternalService().SetSettingValue("AutoMute", value)
                                                          , () => getExternalService().GetSettingValue<bool>("AutoMute")
                                                          , new SettingsMetadata("Auto Mute", new [] { "True", "False" })));
            }

            return settingsItems.ToArray();
        }
    }
}

/*
 * Reads and writes plugin settings by name through the ISettings service taken from the plugin's
 * command router. Each call first checks that GetItemList returns an item whose invariant name
 * matches, ignoring case. GetSetting never throws: a missing name or an exception yields an empty
 * string, while a null stored value yields null. SetSetting reports failures as FailResult codes
 * instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace RalveZa.Plugin.ProximitySensor.Extensions
{
    [ExcludeFromCodeCoverage]
    internal static class SettingsExtensions
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SettingsExtensions));

        internal static string GetSetting(this string settingName)
        {
            string value = string.Empty;

            try
            {
                var settings = Plugin<ProximitySensor>.Instance.CommandRouter.Get<ISettings>();

                // A name absent from the list leaves value empty and logs no error.
                if (settings.GetItemList(settingName).FirstOrDefault(item => string.Equals(item.Name.Invariant.ToString(), settingName, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    value = settings.GetValue(new SettingsName(settingName))?.ToString();

                    if (value == null)
                    {
                        // Throwing sends a null read to the catch for logging; value is already
                        // null here, so null is what GetSetting returns.
                        throw new Exception("null object");
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("GetSetting: Failed to get " + settingName + " value", ex);
            }

            _Logger.Debug("GetSetting: " + settingName + " and Value: " + value);

            return value;
        }

        internal static Result SetSetting(this string settingName, object value)
        {
            try
            {
                var settings = Plugin<ProximitySensor>.Instance.CommandRouter.Get<ISettings>();

                if (settings.GetItemList(settingName).FirstOrDefault(item => string.Equals(item.Name.Invariant.ToString(), settingName, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    return settings.SetValue(new SettingsName(settingName), value);
                }
                else
                {
                    // An unknown name fails with MissingSettingsName without calling SetValue; any
                    // exception maps to ProximitySensorOperationFailed.
                    return new FailResult(FailCode.MissingSettingsName);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(SetSetting)}: Failed to set {settingName} value {value}", ex);
                return new FailResult(FailCode.ProximitySensorOperationFailed);
            }
        }
    }
}

using System;
using Torritix.Obviria.Logger;
using RalveZa.Contract;
using RalveZa.Contract.LorveVan;
using RalveZa.Contract.Settings;

namespace RalveZa.Plugin.AppPerformance
{
    /// <summary>
    /// The status of a displayable element (suggestion, sticky banner) of the LorveVan plugin,
    /// as its setting ILorveVan.[type].[id].Status holds it.
    /// </summary>
    internal static class DisplayableElementStatusSetting
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DisplayableElementStatusSetting));

        public static DisplayableElementStatus Get(IPluginCommandRouter commandRouter, DisplayableElementType type, string id)
        {
            try
            {
                object value = commandRouter?.Get<ISettings>()?.GetValue(GetName(type, id));
                if (value != null)
                {
                    return (DisplayableElementStatus)Enum.Parse(typeof(DisplayableElementStatus), value.ToString(), true);
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"Get: Failed to get the status of {type} {id}", e);
            }

            return DisplayableElementStatus.Disabled;
        }

        public static void Set(IPluginCommandRouter commandRouter, DisplayableElementType type, string id, DisplayableElementStatus status)
        {
            try
            {
                commandRouter?.Get<ISettings>()?.SetValue(GetName(type, id), status);
            }
            catch (Exception e)
            {
                _Logger.Error($"Set: Failed to set the status of {type} {id} to {status}", e);
            }
        }

        private static SettingsName GetName(DisplayableElementType type, string id)
        {
            return new SettingsName($"ILorveVan.{type}.{id}.Status");
        }
    }
}

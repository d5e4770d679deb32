/*
 * Declares what a configuration source decides for each alert: whether it is enabled, whether it
 * is broadcast, and its replacement text, optionally per culture.
 */
using Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message;
using System.Globalization;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert
{
    public interface IAlertConfiguration
    {
        bool IsAlertEnabled(MessageBase alert);
        bool ShouldBroadcastAlert(MessageBase alert);
        string GetStringOverride(MessageBase alert, CultureInfo culture = null);
    }
}

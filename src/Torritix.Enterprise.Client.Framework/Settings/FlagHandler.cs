/*
 * Callback that answers a yes-or-no question from a SettingsModifierContext.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal delegate bool FlagHandler(SettingsModifierContext context);
}

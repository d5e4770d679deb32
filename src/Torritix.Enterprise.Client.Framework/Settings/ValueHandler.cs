namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Callback that produces an untyped value from a SettingsModifierContext.
    /// </summary>
    internal delegate object ValueHandler(SettingsModifierContext context);
}

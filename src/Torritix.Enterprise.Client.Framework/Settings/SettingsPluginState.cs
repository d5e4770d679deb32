namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Two-state switch; Enabled comes first and so is the zero default.
    /// </summary>
    public enum SettingsPluginState
    {
        Enabled,

        Disabled
    }
}

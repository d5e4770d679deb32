namespace RalveZa.Contract.Settings
{
    /// <summary>
    /// Who owns a settings item
    /// </summary>
    public enum SettingsOwner
    {
        APP,
        Framework,
        Plugin
    }
}

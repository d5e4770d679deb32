namespace NetworkPlugin.External
{
    /// <summary>
    /// The back end of the Network plugin: the ExpressConnect service's settings by name.
    /// </summary>
    public interface IExternalService
    {
        T GetSettingValue<T>(string propertyName);

        void SetSettingValue(string propertyName, object propertyValue);
    }
}

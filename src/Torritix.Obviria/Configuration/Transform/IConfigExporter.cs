using System;


namespace Torritix.Obviria.Configuration.Transform
{
    /// <summary>
    ///     Receives the items of a configuration class from <see cref="ConfigManager.Export" />, scope by scope
    ///     (the class, then its nested classes).
    /// </summary>
    public interface IConfigExporter
    {

        void Start();

        void EnterScope(string scopeName);

        void Add(string propertyName, Type valueType, object propertyValue, bool isDefault, ConfigMetadata configMetadata);

        void ExitScope(string scopeName);

        void Finish();

    }

}

using System;


namespace Torritix.Obviria.Configuration.Transform
{
    /// <summary>
    ///     Hands the values of a configuration class to <see cref="ConfigManager.Import" />, scope by scope.
    /// </summary>
    public interface IConfigImporter
    {

        void Start();

        /// <summary>
        ///     Enters the scope of a class; false when the source holds nothing for it.
        /// </summary>
        bool EnterScope(string scopeName);

        bool TryGetValue(string propertyName, Type valueType, out object value);

        void ExitScope(string scopeName);

        void Finish();

    }

}

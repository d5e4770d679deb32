/*
 * SettingsException subtype for a settings property that is inactive. Besides the standard
 * constructors, Create builds an instance whose message quotes the given SettingsName.
 */
using System.Diagnostics.CodeAnalysis;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    [ExcludeFromCodeCoverage]
    public sealed class InactivePropertyException : SettingsException
    {
        public InactivePropertyException()
        {
        }

        public InactivePropertyException(string message)
            : base(message)
        {
        }

        public InactivePropertyException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public static InactivePropertyException Create(SettingsName name)
        {
            return new InactivePropertyException($"Settings property \"{name}\" is inactive");
        }
    }
}

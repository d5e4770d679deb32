using System;
using System.Diagnostics.CodeAnalysis;
using RalveZa.Contract.Common;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// Represents the exception thrown when a plugin is in a state that does not permit the request.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class InvalidPluginStateException : InvalidOperationException
    {
        private InvalidPluginStateException(string message) : base(message)
        {
        }

        public static InvalidPluginStateException Create(PluginStateInfo pluginStateInfo)
        {
            return new InvalidPluginStateException($"Plugin is in {pluginStateInfo.State} state: {pluginStateInfo.Reason}");
        }
    }
}

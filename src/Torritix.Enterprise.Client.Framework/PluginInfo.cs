using System;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// Identifies a plugin class: read by <see cref="PluginMetadata{TPlugin}" />.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class PluginInfo : Attribute
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }
    }
}

using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract;
using RalveZa.Contract.ProximitySensor;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.ProximitySensor
{
    [PluginInfo(Name = "ProximitySensor", Version = "1.0", Id = "67AFC606-73E5-4178-B0D4-6AF115230BA1", Description = "Torritix ExpressSign-in plugin that integrate with Torritix Optimizer.")]
    [ExcludeFromCodeCoverage] // Do not modify this class.
    public sealed partial class ProximitySensor : Plugin<ProximitySensor>, IProximitySensor, IContract
    {
        /// <summary>
        /// DCF Plugin initialization method.
        /// </summary>
        /// <returns>IContract instance for communication with DCF</returns>
        protected override IContract Initialize()
        {
            // Perform Plugin initialization
            TorritixProximityMain();

            // Return this instance if communication with UI is required.
            return this;
        }
    }
}

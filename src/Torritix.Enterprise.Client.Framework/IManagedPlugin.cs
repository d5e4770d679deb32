/*
 * Declares what a managed plugin exposes: its state, both as the obsolete PluginState and as
 * PluginStateInfo, a state-change event with its delegate, and activate and deactivate callbacks.
 */
using System;
using RalveZa.Contract.Common;

namespace Torritix.Enterprise.Client.Framework
{
    internal interface IManagedPlugin
    {
        [Obsolete("This property will be removed soon. Please use PluginStateInfo instead.")]
        PluginState PluginState { get; set; }

        PluginStateInfo PluginStateInfo { get; set; }

        event PluginStateChangedEventHandler PluginStateChanged;

        void OnActivatePlugin();

        void OnDeactivatePlugin();
    }

    internal delegate void PluginStateChangedEventHandler(object sender, PluginStateChangedEventArgs e);
}

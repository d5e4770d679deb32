/*
 * Turns every knob of every adapter the manager holds into a settings item whose setter and getter
 * call that knob directly. The items are cached in a static list shared across calls.
 */
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract.Settings;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin
{
    /// <summary>
    /// Isolate setting into a static class
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ProxySettings
    {
        /// <summary>
        /// Create proxy setting items for DiscreteGraphicManager
        /// </summary>
        /// <param name="discreteGraphicManager"></param>
        /// <returns></returns>
        public static ProxySettingsItem[] Create(DiscreteGraphicManager discreteGraphicManager)
        {
            // Once the list has items, later calls return a copy of it and ignore the manager
            // passed in. If the manager held no adapters, the list stays empty and the next call
            // builds it again.
            if (_ProxySettingsItemList.Count > 0)
            {
                return _ProxySettingsItemList.ToArray();
            }
            int adapterCount = discreteGraphicManager.GetGraphicCount();
            for (int adapterID = 0; adapterID < adapterCount; adapterID++)
            {
                List<IKnob> graphicKnobList = new List<IKnob>(discreteGraphicManager.GetDiscreteGraphic(adapterID).GetKnobSettings());
                foreach (IKnob graphicKnob in graphicKnobList)
                {
                    // Each lambda captures the foreach variable, which is fresh on each iteration,
                    // so each item reaches its own knob. The setter drops the bool from SetValue,
                    // and the name and metadata are read only once, here.
                    _ProxySettingsItemList.Add(new ProxySettingsItem(
                       new SettingsName(graphicKnob.GetName()),
                       (object value) =>
                       {
                           graphicKnob.SetValue(value);
                       },
                       () =>
                       {
                           return graphicKnob.GetValue();
                       },
                       new SettingsMetadata(graphicKnob.GetDescription(), graphicKnob.GetSupportedValues(), graphicKnob.IsReadOnly(), graphicKnob.IsInternal())));
                }
            }
            return _ProxySettingsItemList.ToArray();
        }

        /// <summary>
        /// List of Proxy setting items
        /// </summary>
        private static List<ProxySettingsItem> _ProxySettingsItemList = new List<ProxySettingsItem>();
    }
}

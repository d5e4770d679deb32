using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Obviria.Logger;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin.ATI
{
    /// <summary>
    /// Discrete Graphic Knob
    /// </summary>
    internal class AtiKnob : IKnob
    {
        /// <summary>
        /// Knob Type
        /// </summary>
        private readonly KnobType _Type;

        /// <summary>
        /// Adapter Index
        /// </summary>
        private readonly int _AdapterIndex;

        /// <summary>
        /// IAtiSdkWrapper instance
        /// </summary>
        private readonly IAtiSdkWrapper _AtiSdkWrapper;

        /// <summary>
        /// ILog instance
        /// </summary>
        private readonly ILog _Logger = LogManager.GetLogger(typeof(AtiKnob));

        /// <summary>
        /// VSync possible setting value mapping
        /// </summary>
        private readonly Dictionary<string, string> _VSync = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            {"ON", "3"},
            {"OFF", "0"},
            {"DEFAULT", "1"},
        };

        /// <summary>
        /// Initialize an instance of AtiKnob
        /// </summary>
        /// <param name="type"></param>
        /// <param name="adapterIndex"></param>
        /// <param name="atiSdkWrapper"></param>
        public AtiKnob(KnobType type, int adapterIndex, IAtiSdkWrapper atiSdkWrapper)
        {
            _Type = type;
            _AdapterIndex = adapterIndex;
            _AtiSdkWrapper = atiSdkWrapper;
        }

        /// <summary>
        /// Get Knob Type
        /// </summary>
        /// <returns></returns>
        public KnobType GetKnobType()
        {
            return _Type;
        }

        /// <summary>
        /// Get Knob value
        /// </summary>
        /// <returns></returns>
        public object GetValue()
        {
            // Reads the driver mode and maps it back to a key, e.g. mode 3 gives "ON". A mode
            // missing from _VSync gives null, and so does a failed read.
            switch (_Type)
            {
                case KnobType.VSync:
                    int vSyncMode;
                    if (_AtiSdkWrapper.GetVSyncMode(_AdapterIndex, out vSyncMode))
                    {
                        // The map is searched by value, so each value must stay unique or the
                        // first matching key wins.
                        return _VSync.Where(q => q.Value == vSyncMode.ToString()).Select(q => q.Key).FirstOrDefault();
                    }
                    break;
                // AtiGraphic never builds a PerfMode knob, so reaching this case is logged as an
                // error instead of being served.
                case KnobType.PerfMode:
                    _Logger.Error($"{nameof(GetValue)}: type {_Type} is unexpected.");
                    break;
                default:
                    _Logger.Error($"{nameof(GetValue)}: type {_Type} is not supported.");
                    break;
            }
            return null as object;
        }

        /// <summary>
        /// Set Knob value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetValue(object value)
        {
            // Accepts any object whose ToString matches a key ignoring case, e.g. "off" sends mode
            // 0. A null value throws NullReferenceException here.
            switch (_Type)
            {
                case KnobType.VSync:
                    string vSyncValue;
                    // An unknown key leaves vSyncValue null. int.TryParse then fails and false is
                    // returned without calling the wrapper.
                    _VSync.TryGetValue(value.ToString(), out vSyncValue);
                    int vSyncMode;
                    if (int.TryParse(vSyncValue, out vSyncMode))
                    {
                        return _AtiSdkWrapper.SetVSyncMode(_AdapterIndex,vSyncMode);
                    }
                    break;
                case KnobType.PerfMode:
                    _Logger.Error($"{nameof(SetValue)}: type {_Type} is unexpected.");
                    break;
                default:
                    _Logger.Error($"{nameof(SetValue)}: type {_Type} is not supported.");
                    break;
            }
            return false;
        }

        /// <summary>
        /// Gets the name of the knob.
        /// </summary>
        /// <returns>The name of the knob.</returns>
        public string GetName()
        {
            // This string becomes the SettingsName in ProxySettings, so changing it renames the
            // exposed setting.
            switch (_Type)
            {
                case KnobType.VSync:
                    return "Settings.AtiVSync";
                case KnobType.PerfMode:
                    _Logger.Error($"{nameof(GetName)}: type {_Type} is unexpected.");
                    break;
                default:
                    _Logger.Error($"{nameof(GetName)}: type {_Type} is not supported.");
                    break;
            }
            return null as string;
        }

        /// <summary>
        /// Gets the knob description.
        /// </summary>
        /// <returns>The knob description.</returns>
        public string GetDescription()
        {
            switch (_Type)
            {
                case KnobType.VSync:
                    return "Set or Get ATI Vertical Synchronization (V-Sync)";
                case KnobType.PerfMode:
                    _Logger.Error($"{nameof(GetDescription)}: type {_Type} is unexpected.");
                    break;
                default:
                    _Logger.Error($"{nameof(GetDescription)}: type {_Type} is not supported.");
                    break;
            }
            return null;
        }

        /// <summary>
        /// Gets the array of supported values.
        /// </summary>
        /// <returns>The array of supported values.</returns>
        public string[] GetSupportedValues()
        {
            switch (_Type)
            {
                case KnobType.VSync:
                    // The keys come from the case-insensitive map, so the offered values are ON,
                    // OFF and DEFAULT in the casing stored above.
                    return _VSync.Keys.ToArray();
                case KnobType.PerfMode:
                    _Logger.Error($"{nameof(GetSupportedValues)}: type {_Type} is unexpected.");
                    break;
                default:
                    _Logger.Error($"{nameof(GetSupportedValues)}: type {_Type} is not supported.");
                    break;
            }
            return null as string[];
        }

        /// <summary>
        /// Gets a value indicating the knob is internal.
        /// </summary>
        /// <returns>True if the knob is internal; otherwise false.</returns>
        public bool IsInternal()
        {
            // ProxySettings passes both flags into SettingsMetadata. This knob is marked internal
            // and writable.
            return true;
        }

        /// <summary>
        /// Gets a value indicating the knob is read‐only.
        /// </summary>
        /// <returns>True if the knob is read‐only; false if it is read‐write.</returns>
        public bool IsReadOnly()
        {
            return false;
        }
    }
}

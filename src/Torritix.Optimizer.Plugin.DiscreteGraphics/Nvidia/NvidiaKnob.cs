using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Obviria.Logger;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin.Nvidia
{
    /// <summary>
    /// Discrete Graphic Knob
    /// </summary>
    internal class NvidiaKnob : IKnob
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
        /// INvidiaSdkWrapper instance
        /// </summary>
        private readonly INvidiaSdkWrapper _NvidiaSdkWrapper;

        /// <summary>
        /// Asimov logger for logging in Provider
        /// </summary>
        private readonly ILog _Logger = LogManager.GetLogger(typeof(NvidiaKnob));

        /// <summary>
        /// VSync possible setting value mapping
        /// </summary>
        private readonly Dictionary<string, string> _VSync = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            {"ON", "1199655232"},
            {"OFF", "138504007"},
            {"DEFAULT", "1620202130"},
        };

        /// <summary>
        /// Performance mode possible setting value mapping
        /// </summary>
        private readonly Dictionary<string, string> _PerformanceMode = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            {"ON", "1"},
            {"DEFAULT", "2"},
        };

        /// <summary>
        /// Initialize an instance of NvidiaKnob
        /// </summary>
        /// <param name="type"></param>
        /// <param name="adapterIndex"></param>
        /// <param name="nvidiaSdkWrapper"></param>
        public NvidiaKnob(KnobType type, int adapterIndex, INvidiaSdkWrapper nvidiaSdkWrapper)
        {
            _Type = type;
            _AdapterIndex = adapterIndex;
            _NvidiaSdkWrapper = nvidiaSdkWrapper;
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
            // Both knob types read through the same wrapper. A failed read, or a raw value missing
            // from the map, returns null.
            int vSyncMode;
            int perfMode;
            switch (_Type)
            {
                // The wrapper's _DefaultVSyncMode equals the DEFAULT entry here, so a value it
                // writes during a -160 read maps back to "DEFAULT".
                case KnobType.VSync:
                    if (_NvidiaSdkWrapper.GetVSyncMode(out vSyncMode))
                    {
                        // Reverse lookup by value, e.g. raw 138504007 gives "OFF". The values must
                        // stay unique for the lookup to be unambiguous.
                        return _VSync.Where(q => q.Value == vSyncMode.ToString()).Select(q => q.Key).FirstOrDefault();
                    }
                    break;
                case KnobType.PerfMode:
                    // When the native read returns -160, the wrapper first writes mode 2, so a
                    // read can change the setting. The value 2 maps back to "DEFAULT".
                    if (_NvidiaSdkWrapper.GetPerfMode(out perfMode))
                    {
                        return _PerformanceMode.Where(q => q.Value == perfMode.ToString()).Select(q => q.Key).FirstOrDefault();
                    }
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
            // The value is matched by its ToString ignoring case, e.g. "on" sends 1 for PerfMode.
            // A null value throws NullReferenceException.
            switch (_Type)
            {
                case KnobType.VSync:
                    string vSyncValue;
                    // An unknown key leaves vSyncValue null. int.TryParse then fails and false is
                    // returned without a native call.
                    _VSync.TryGetValue(value.ToString(), out vSyncValue);
                    int vSyncMode;
                    if (int.TryParse(vSyncValue, out vSyncMode))
                    {
                        return _NvidiaSdkWrapper.SetVSyncMode(vSyncMode);
                    }
                    break;
                case KnobType.PerfMode:
                    string perfModeValue;
                    // PerfMode has no OFF entry, so "OFF" is rejected here and false is returned.
                    _PerformanceMode.TryGetValue(value.ToString(), out perfModeValue);
                    int perfMode;
                    if (int.TryParse(perfModeValue, out perfMode))
                    {
                        return _NvidiaSdkWrapper.SetPerfMode(perfMode);
                    }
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
            // These strings become the SettingsName keys in ProxySettings and keep them apart from
            // the ATI knob's "Settings.AtiVSync".
            switch (_Type)
            {
                case KnobType.VSync:
                    return "Settings.NvidiaVSync";
                case KnobType.PerfMode:
                    return "Settings.NvidiaPerfMode";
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
                    return "Set or Get Nvidia Vertical Synchronization (V-Sync).";
                case KnobType.PerfMode:
                    return "This feature allows you to set performance level.";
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
                // The offered values are the map keys: ON, OFF and DEFAULT for VSync, and only ON
                // and DEFAULT for PerfMode.
                case KnobType.VSync:
                    return _VSync.Keys.ToArray();
                case KnobType.PerfMode:
                    return _PerformanceMode.Keys.ToArray();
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

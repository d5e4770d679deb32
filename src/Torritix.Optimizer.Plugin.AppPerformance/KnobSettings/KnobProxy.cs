/*
 * Maps App Performance knob names such as "Processor.HyperThreading" to settings names and reads
 * or writes them through the ISettings service fetched from AppPerformance.Instance.CommandRouter.
 * GetKnob turns raw setting strings into booleans or strings, and SetKnob converts the requested
 * value and usually compares it with the current value before writing. Before changing them,
 * SetKnob saves the current Nvidia and ATI VSync values in PersistentSettings. RevertToLastKnobs
 * reads those saved values, so it can only restore something after SetKnob has run. HasConflict
 * compares two requested values for one knob, and a Reboot result from the BIOS knobs can raise a
 * toast.
 */
using Torritix.Obviria.Logger;
using RalveZa.Contract;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveZa.Plugin.AppPerformance.KnobSettings
{
    /// <summary>
    /// KnobProxy is a proxy that connects App Performance knobs and underlying technologies
    /// Ex: the first parameter passed to SetKnob function is knobName
    /// </summary>
    internal sealed class KnobProxy
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(KnobProxy));

        /// <summary>
        /// Dictionary for mapping the knob CPU core value and DPO CPU core setting value
        /// </summary>
        private static readonly Dictionary<string, string> _DpoCpuCoreMapping = new Dictionary<string, string>
        {
            { "CPU_CORE_ALL", "CoresAll" },
            { "CPU_CORE_ONE", "1" },
            { "CPU_CORE_TWO", "2" },
            { "CPU_CORE_FOUR", "4" },
            { "CPU_CORE_SIX", "6" },
            { "CPU_CORE_EIGHT", "8" },
            { "CPU_CORE_TEN", "10" },
            { "CPU_CORE_TWELVE", "12" },
            { "CPU_CORE_FOURTEEN", "14" },
            { "CPU_CORE_SIXTEEN", "16" },
        };

        /// <summary>
        /// RevertToLastKnobs never restores a saved VSync value that equals this text exactly; the
        /// comparison is case-sensitive.
        /// </summary>
        public const string VSYNC_OFF = "OFF";

        /// <summary>
        /// Only "Enabled" or "True" in any letter case gives true. Null, empty, "1", "Disabled" and
        /// every other string give false, so an unreadable setting also reads as false.
        /// </summary>
        public static bool StrToBool(string str)
        {
            // DPO defines enable as "Enabled" and "True"
            var enabledValues = new[] { "Enabled", "True" };
            return enabledValues.Any(x => string.Equals(x, str, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// GetSetting
        /// To acquire DPO setting value
        /// </summary>
        /// <param name="settingName"></param>
        /// <returns></returns>
        private static string GetSetting(string settingName)
        {
            // Stays empty when no matching settings item exists or an exception occurs; callers
            // treat empty and null the same through string.IsNullOrEmpty.
            string ret = string.Empty;
            try
            {
                var setting = AppPerformance.Instance.CommandRouter.Get<ISettings>();
                // The item list is checked for an entry whose invariant name matches
                // case-insensitively, so the value is only read for a setting the service actually
                // lists.
                var settingsItem = setting.GetItemList(settingName).FirstOrDefault(item => string.Equals(item.Name.Invariant.ToString(), settingName, StringComparison.OrdinalIgnoreCase));
                if (settingsItem != null)
                {
                    ret = setting.GetValue(new SettingsName(settingName))?.ToString();
                    // ret already holds null at this point, so after the catch logs the error,
                    // null rather than an empty string is returned.
                    if (ret == null)
                    {
                        throw new Exception("null object");
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("GetSetting: Failed to get " + settingName + " value  ", ex);
            }

            return ret;
        }

        /// <summary>
        /// SetSetting
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static KnobStatus SetSetting(string settingName, object value)
        {
            // Starts as Success, so when no matching settings item exists nothing is written and
            // Success comes back.
            KnobStatus ret = KnobStatus.Success;
            try
            {
                var setting = AppPerformance.Instance.CommandRouter.Get<ISettings>();
                var settingsItem = setting.GetItemList(settingName).FirstOrDefault(item => string.Equals(item.Name.Invariant.ToString(), settingName, StringComparison.OrdinalIgnoreCase));
                if (settingsItem != null)
                {
                    var result = setting.SetValue(new SettingsName(settingName), value);
                    ret = GetKnobStatusFromSettingResult(result);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("{0}: Failed to set {1} value {2} ".FormatString(nameof(SetSetting), settingName, value), ex);
                // Any exception from the service lookup or the write becomes Failed after it is
                // logged with the setting name and value.
                return KnobStatus.Failed;
            }

            return ret;
        }

        /// <summary>
        /// Boolean knobs return a boxed true or false, or null when the setting is unreadable; the
        /// other knobs return the raw setting string or null.
        /// </summary>
        public static object GetKnob(string knobName)
        {
            switch (knobName)
            {
                case "Processor.HyperThreading":
                    {
                        string hyperThreadingSetting = GetSetting("IBiosAttributes.Settings.HyperThreading");
                        return !string.IsNullOrEmpty(hyperThreadingSetting) ? StrToBool(hyperThreadingSetting) : (bool?)null;
                    }

                case "Processor.CpuCores":
                    {
                        string cpuCoreSetting = GetSetting("IBiosAttributes.Settings.CpuCore");
                        // Returns the raw stored value such as "CoresAll" or "4"; it is not mapped
                        // back to a CPU_CORE_ key, so it differs from what SetKnob may be given.
                        return !string.IsNullOrEmpty(cpuCoreSetting) ? cpuCoreSetting : (string)null;
                    }

                case "Processor.NUMA":
                    {
                        string numaSetting = GetSetting("IBiosAttributes.Settings.NUMA");
                        return !string.IsNullOrEmpty(numaSetting) ? StrToBool(numaSetting) : (bool?)null;
                    }

                case "Processor.TurboBoost":
                    {
                        string turboBoostSetting = GetSetting("IBiosAttributes.Settings.TurboBoost");
                        return !string.IsNullOrEmpty(turboBoostSetting) ? StrToBool(turboBoostSetting) : (bool?)null;
                    }

                case "Storage.SuperFetch":
                    {
                        string superFetchSetting = GetSetting("IMemoryPerformance.Settings.SuperFetch");
                        return !string.IsNullOrEmpty(superFetchSetting) ? StrToBool(superFetchSetting) : (bool?)null;
                    }

                case "Storage.CacheVMEM":
                    {
                        string vmemSetting = GetSetting("IMemoryPerformance.Settings.CacheVMEM");
                        return !string.IsNullOrEmpty(vmemSetting) ? StrToBool(vmemSetting) : (bool?)null;
                    }

                case "Storage.MemoryCompression":
                    {
                        string memoryCompressionSetting = GetSetting("IMemoryPerformance.Settings.MemoryCompression");
                        return !string.IsNullOrEmpty(memoryCompressionSetting) ? StrToBool(memoryCompressionSetting) : (bool?)null;
                    }

                case "Storage.PageCombining":
                    {
                        string pageCombiningSetting = GetSetting("IMemoryPerformance.Settings.PageCombining");
                        return !string.IsNullOrEmpty(pageCombiningSetting) ? StrToBool(pageCombiningSetting) : (bool?)null;
                    }

                case "Graphics.NvidiaVSync":
                    {
                        string setting = GetSetting("IDiscreteGraphics.Settings.NvidiaVSync");
                        return !string.IsNullOrEmpty(setting) ? setting : (string)null;
                    }

                case "Graphics.NvidiaPerfMode":
                    {
                        string setting = GetSetting("IDiscreteGraphics.Settings.NvidiaPerfMode");
                        return !string.IsNullOrEmpty(setting) ? setting : (string)null;
                    }

                case "Graphics.AtiVSync":
                    {
                        string smoothVisionSync = GetSetting("IDiscreteGraphics.Settings.AtiVSync");
                        return !string.IsNullOrEmpty(smoothVisionSync) ? smoothVisionSync : (string)null;
                    }

                case "System.PowerPlan":
                    {
                        string displayInUse = GetSetting("IPowerManager.Settings.PowerPlan");
                        return !string.IsNullOrEmpty(displayInUse) ? displayInUse : (string)null;
                    }

                case "System.EPP":
                    {
                        string displayInUse = GetSetting("IPowerManager.Settings.EPP");
                        return !string.IsNullOrEmpty(displayInUse) ? displayInUse : null;
                    }
            }

            // An unknown knob gives null, which callers cannot tell apart from a known knob whose
            // setting could not be read.
            _Logger.Warn("GetKnob: Unsupported knob " + knobName);
            return null;
        }

        /// <summary>
        /// Every case except System.ProcessPriority calls value.ToString(), so a null value throws
        /// NullReferenceException there. silent only suppresses the reboot toast.
        /// </summary>
        public static KnobStatus SetKnob(string knobName, object value, bool silent = false)
        {
            switch (knobName)
            {
                case "Processor.HyperThreading":
                    {
                        // The BIOS knobs write without first reading the current value. When the
                        // write result is Reboot, a toast is shown unless silent is set.
                        var ret = SetSetting("IBiosAttributes.Settings.HyperThreading", StrToBool(value.ToString()) ? "Enabled" : "Disabled");
                        if (ret == KnobStatus.Reboot && !silent)
                        {
                            SendAppPerformanceRebootToast();
                        }

                        return ret;
                    }

                case "Processor.CpuCores":
                    {
                        // "CPU_CORE_FOUR" matches a key and writes "4". A value of "4" matches no
                        // key, so FirstOrDefault returns a default pair with a null Key and "4" is
                        // written unchanged.
                        KeyValuePair<string, string> coreCount = _DpoCpuCoreMapping.FirstOrDefault(x => x.Key == value.ToString());
                        var ret = SetSetting("IBiosAttributes.Settings.CpuCore", coreCount.Key != null ? coreCount.Value : value.ToString());

                        if (ret == KnobStatus.Reboot && !silent)
                        {
                            SendAppPerformanceRebootToast();
                        }

                        return ret;
                    }

                case "Processor.NUMA":
                    {
                        var ret = SetSetting("IBiosAttributes.Settings.NUMA", StrToBool(value.ToString()) ? "Enabled" : "Disabled");
                        if (ret == KnobStatus.Reboot && !silent)
                        {
                            SendAppPerformanceRebootToast();
                        }

                        return ret;
                    }

                case "Processor.TurboBoost":
                    {
                        var ret = SetSetting("IBiosAttributes.Settings.TurboBoost", StrToBool(value.ToString()) ? "Enabled" : "Disabled");
                        if (ret == KnobStatus.Reboot && !silent)
                        {
                            SendAppPerformanceRebootToast();
                        }

                        return ret;
                    }

                case "Storage.SuperFetch":
                    {
                        // Writes only when the wanted state differs from the current one. An
                        // unreadable current value counts as false, so asking for false then
                        // returns Success without writing. A Reboot result is returned here, but
                        // no toast is sent.
                        var currentValue = StrToBool(GetSetting("IMemoryPerformance.Settings.SuperFetch"));
                        var knobStatus = KnobStatus.Success;
                        if (currentValue != StrToBool(value.ToString()))
                        {
                            knobStatus = SetSetting("IMemoryPerformance.Settings.SuperFetch", StrToBool(value.ToString()) ? "Enabled" : "Disabled");
                        }

                        return knobStatus;
                    }

                case "Storage.CacheVMEM":
                    {
                        var currentValue = StrToBool(GetSetting("IMemoryPerformance.Settings.CacheVMEM"));
                        var knobStatus = KnobStatus.Success;
                        if (currentValue != StrToBool(value.ToString()))
                        {
                            knobStatus = SetSetting("IMemoryPerformance.Settings.CacheVMEM", StrToBool(value.ToString()) ? "Enabled" : "Disabled");
                        }

                        return knobStatus;
                    }

                case "Storage.MemoryCompression":
                    {
                        var currentValue = StrToBool(GetSetting("IMemoryPerformance.Settings.MemoryCompression"));
                        var knobStatus = KnobStatus.Success;
                        if (currentValue != StrToBool(value.ToString()))
                        {
                            knobStatus = SetSetting("IMemoryPerformance.Settings.MemoryCompression", StrToBool(value.ToString()) ? "Enabled" : "Disabled");
                        }

                        return knobStatus;
                    }

                case "Storage.PageCombining":
                    {
                        var currentValue = StrToBool(GetSetting("IMemoryPerformance.Settings.PageCombining"));
                        var knobStatus = KnobStatus.Success;
                        if (currentValue != StrToBool(value.ToString()))
                        {
                            knobStatus = SetSetting("IMemoryPerformance.Settings.PageCombining", StrToBool(value.ToString()) ? "Enabled" : "Disabled");
                        }

                        return knobStatus;
                    }

                case "Graphics.NvidiaVSync":
                    {
                        var currentValue = GetSetting("IDiscreteGraphics.Settings.NvidiaVSync");
                        // An unreadable current value fails at once, and a case-insensitive match
                        // returns Success without writing.
                        if (string.IsNullOrEmpty(currentValue))
                        {
                            return KnobStatus.Failed;
                        }

                        if (string.Equals(currentValue, value.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            return KnobStatus.Success;
                        }

                        // The current value is saved before the write and stays saved even if the
                        // write fails; RevertToLastKnobs later reads it.
                        PersistentSettings.LastNvidiaVSync = currentValue;

                        var ret = SetSetting("IDiscreteGraphics.Settings.NvidiaVSync", value.ToString());

                        return ret;
                    }

                case "Graphics.NvidiaPerfMode":
                    {
                        var currentValue = GetSetting("IDiscreteGraphics.Settings.NvidiaPerfMode");
                        if (string.IsNullOrEmpty(currentValue))
                        {
                            return KnobStatus.Failed;
                        }

                        // No previous value is saved for this knob, so RevertToLastKnobs never
                        // restores it.
                        if (!string.Equals(currentValue, value.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            return SetSetting("IDiscreteGraphics.Settings.NvidiaPerfMode", value.ToString());
                        }

                        return KnobStatus.Success;
                    }

                case "Graphics.AtiVSync":
                    {
                        var currentValue = GetSetting("IDiscreteGraphics.Settings.AtiVSync");
                        if (string.IsNullOrEmpty(currentValue))
                        {
                            return KnobStatus.Failed;
                        }

                        if (string.Equals(currentValue, value.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            return KnobStatus.Success;
                        }

                        PersistentSettings.LastAtiVSync = currentValue;

                        var ret = SetSetting("IDiscreteGraphics.Settings.AtiVSync", value.ToString());

                        return ret;
                    }

                case "System.PowerPlan":
                    {
                        var currentValue = GetSetting("IPowerManager.Settings.PowerPlan");
                        if (string.IsNullOrEmpty(currentValue))
                        {
                            return KnobStatus.Failed;
                        }

                        if (string.Equals(currentValue, value.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            return KnobStatus.Success;
                        }

                        // The power plan is changed only on AC power. On battery the knob returns
                        // Failed, which callers cannot tell apart from a failed write.
                        var isSystemPluggedIn = LorveVan.ManagementEvent.SystemPowerWatcher.IsSystemPluggedIn();
                        if (isSystemPluggedIn)
                        {
                            var ret = SetSetting("IPowerManager.Settings.PowerPlan", value.ToString());
                            return ret;
                        }

                        _Logger.Info("SetKnob: Skip PowerPlan Knob because the system is running on battery.");
                        return KnobStatus.Failed;
                    }

                case "System.ProcessPriority":
                    {
                        string exeName, priority;
                        // Uses value?.ToString(), so a null value fails to parse and returns
                        // Failed instead of throwing.
                        if (!ProcessPriority.TryParsePriorityParameter(value?.ToString(), out exeName, out priority))
                        {
                            return KnobStatus.Failed;
                        }

                        if (!ProcessPriority.SetProcessPriorityClass(exeName, priority))
                        {
                            return KnobStatus.Failed;
                        }

                        return KnobStatus.Success;
                    }

                case "System.EPP":
                    {
                        var currentValue = GetSetting("IPowerManager.Settings.EPP");
                        if (string.IsNullOrEmpty(currentValue))
                        {
                            return KnobStatus.Failed;
                        }

                        // A current mode of Dynamic counts as already satisfied, so no write
                        // happens whatever value was requested.
                        if (string.Equals(currentValue, value.ToString(), StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(currentValue, EffectivePowerMode.Dynamic.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            return KnobStatus.Success;
                        }

                        var isSystemPluggedIn = LorveVan.ManagementEvent.SystemPowerWatcher.IsSystemPluggedIn();
                        // Also falls through when on AC but the value does not parse,
                        // case-insensitively, as an EffectivePowerMode; the battery message is
                        // then logged anyway. The parsed enum, not the string, is passed to
                        // SetSetting.
                        if (isSystemPluggedIn && Enum.TryParse(value.ToString(), true, out EffectivePowerMode epp))
                        {
                            var ret = SetSetting("IPowerManager.Settings.EPP", epp);
                            return ret;
                        }

                        _Logger.Info("SetKnob: Skip EPP Knob because the system is running on battery.");
                        return KnobStatus.Failed;
                    }
            }

            _Logger.Warn("SetKnob: Unsupported knob " + knobName);
            return KnobStatus.Failed;
        }

        /// <summary>
        /// For simple knobs, two values conflict when their strings differ ignoring case. Two nulls
        /// do not conflict, while null against any non-null value does.
        /// </summary>
        public static bool HasConflict(string knobKey, object value1, object value2)
        {
            switch (knobKey)
            {
                case "Processor.HyperThreading":
                case "Processor.CpuCores":
                case "Processor.NUMA":
                case "Processor.TurboBoost":
                case "Storage.SuperFetch":
                case "Storage.CacheVMEM":
                case "Storage.MemoryCompression":
                case "Storage.PageCombining":
                case "Graphics.NvidiaVSync":
                case "Graphics.NvidiaPerfMode":
                case "Graphics.AtiVSync":
                case "System.PowerPlan":
                case "System.EPP":
                {
                        return !string.Equals(value1?.ToString(), value2?.ToString(), StringComparison.OrdinalIgnoreCase);
                }

                case "System.ProcessPriority":
                {
                    string exeName1, priority1;
                    string exeName2, priority2;
                    if (!ProcessPriority.TryParsePriorityParameter(value1?.ToString(), out exeName1, out priority1) ||
                        !ProcessPriority.TryParsePriorityParameter(value2?.ToString(), out exeName2, out priority2))
                    {
                        // If either value fails to parse, no conflict is reported.
                        return false;
                    }

                    // Values conflict only for the same executable with different priorities; both
                    // comparisons use ordinal, case-sensitive string equality.
                    if (exeName1 == exeName2 && priority1 != priority2)
                    {
                        return true;
                    }

                    return false;
                }
            }

            // An unknown knob never reports a conflict.
            _Logger.Warn("HasConflict: Unsupported knob " + knobKey);
            return false;
        }

        /// <summary>
        /// Revert to last 2 knobs save when set profile
        /// </summary>
        public static void RevertToLastKnobs()
        {
            _Logger.Debug("RevertToLastKnobs: Reverting for the partial knobs");

            // This is the only place where a null CommandRouter is tolerated; GetSetting and
            // SetSetting dereference it directly inside their try blocks.
            var settings = AppPerformance.Instance.CommandRouter?.Get<ISettings>();

            if (settings == null)
            {
                return;
            }

            var curNViSync = GetSetting("IDiscreteGraphics.Settings.NvidiaVSync");
            string lastNvidiaSetting = (string)PersistentSettings.LastNvidiaVSync;

            // Restores only when a value was saved, it is not VSYNC_OFF, and it differs exactly
            // from the current value. The saved value is not cleared afterwards, so a later call
            // compares against it again.
            if (!string.IsNullOrEmpty(lastNvidiaSetting) && lastNvidiaSetting != VSYNC_OFF && curNViSync != lastNvidiaSetting)
            {
                _Logger.Info("RevertToLastKnobs: Restore original NvidiaVSync setting " + lastNvidiaSetting);
                SetSetting("IDiscreteGraphics.Settings.NvidiaVSync", lastNvidiaSetting);
            }

            var curAtiVSync = GetSetting("IDiscreteGraphics.Settings.AtiVSync");
            string lastAtiSetting = (string)PersistentSettings.LastAtiVSync;
            // Same restore rule as for Nvidia, applied independently, so one vendor's result does
            // not affect the other.
            if (!string.IsNullOrEmpty(lastAtiSetting) && lastAtiSetting != VSYNC_OFF && curAtiVSync != lastAtiSetting)
            {
                _Logger.Info("RevertToLastKnobs: Restore original AtiVSync setting " + lastAtiSetting);
                SetSetting("IDiscreteGraphics.Settings.AtiVSync", lastAtiSetting);
            }
        }

        /// <summary>
        /// To convert the DPO setting result to App Performance knob result
        /// </summary>
        /// <param name="result">DPO setting API result</param>
        /// <returns>App Performance knob status, Failed when the result is not a success result</returns>
        private static KnobStatus GetKnobStatusFromSettingResult(Result result)
        {
            // A SuccessChangeResult in the Reboot state maps to Reboot, and any other state maps
            // to Success. Any other Result type, or null, fails the pattern match and maps to
            // Failed.
            if (result is SuccessChangeResult successResult)
            {
                return successResult.State == ValueSetState.Reboot ? KnobStatus.Reboot : KnobStatus.Success;
            }

            return KnobStatus.Failed;
        }

        private static void SendAppPerformanceRebootToast()
        {
            // Each toast gets a fresh Guid, and the UI view is refreshed after the toast is added.
            var model = new RebootRequiredTemplate(Guid.NewGuid(), "IAppPerformance");
            var toastProvider = AppPerformance.Instance.CommandRouter.Get<IToast>();
            var toast = model.ToToast();

            toastProvider.Add(toast);

            AppPerformance.RefreshUiView();
        }
    }
}

/*
 * Decides once, in the static constructor, whether any enclosure that WMI reports through
 * Win32_SystemEnclosure has a chassis type that can hold a battery. CanContainBattery then only
 * returns that cached flag, and any failure during the query leaves the flag false.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Torritix.Obviria.Logger;

namespace LorveVan
{
    public static class SystemInfo
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SystemInfo));
        /// <summary>
        /// Stays false unless a battery-capable chassis type is found; the static constructor may
        /// still assign this readonly field.
        /// </summary>
        private static readonly bool _CanContainBattery = false;

        static SystemInfo()
        {
            try
            {
                var chassisTypesNotContainingBattery = new List<string>();

                using (ManagementClass systemEnclosureObjectClass = new ManagementClass("Win32_SystemEnclosure"))
                using (var systemEnclosureObjectCollection = systemEnclosureObjectClass.GetInstances())
                {
                    // Checks every ChassisTypes entry of every enclosure; a property that is null
                    // or not a ushort array throws here and lands in the catch below.
                    foreach (var systemEnclosureObject in systemEnclosureObjectCollection)
                    foreach (ushort chassisTypeNumber in (ushort[]) systemEnclosureObject["ChassisTypes"])
                    {
                        var chassisType = (Plugin.Battery.ChassisTypes) chassisTypeNumber;
                        var chassisTypeName = Enum.GetName(typeof(Plugin.Battery.ChassisTypes), chassisType);
                        switch (chassisType)
                        {
                            // Other is treated as battery-capable, alongside the portable types.
                            case Plugin.Battery.ChassisTypes.Other:
                            case Plugin.Battery.ChassisTypes.Portable:
                            case Plugin.Battery.ChassisTypes.Laptop:
                            case Plugin.Battery.ChassisTypes.Notebook:
                            case Plugin.Battery.ChassisTypes.Handheld:
                            case Plugin.Battery.ChassisTypes.SubNotebook:
                            case Plugin.Battery.ChassisTypes.Tablet:
                            case Plugin.Battery.ChassisTypes.Convertible:
                            case Plugin.Battery.ChassisTypes.Detachable:
                                _Logger.Info($"Current chassis type is {chassisTypeName}");
                                _CanContainBattery = true;
                                // Returning on the first match skips the warning, so the list only
                                // ever holds the types seen before a match.
                                return;
                        }

                        chassisTypesNotContainingBattery.Add(chassisTypeName);
                    }
                }

                // Reached only when no type matched; the list is empty if WMI returned no
                // enclosures.
                _Logger.Warn($"Unsupported chassis type(s) {String.Join(", ", chassisTypesNotContainingBattery.ToArray())}");
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed so that type initialization does not fail.
                _Logger.Error("Failed to get current chassis type", ex);
            }
        }

        public static bool CanContainBattery()
        {
            return _CanContainBattery;
        }
    }
}

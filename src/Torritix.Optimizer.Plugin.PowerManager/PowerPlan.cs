using Torritix.Obviria.Logger;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.PowerManager.Power;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalveZa.Plugin.PowerManager
{
    /// <summary>
    /// The Windows power plans (power schemes), by their friendly names.
    /// </summary>
    internal static class PowerPlan
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PowerPlan));

        /// <summary>
        /// Gets the friendly name of the active power plan.
        /// </summary>
        public static object GetCurrentPowerPlan()
        {
            var activeScheme = IntPtr.Zero;
            var status = WindowsDefns.PowerGetActiveScheme(IntPtr.Zero, ref activeScheme);
            if (status != 0)
            {
                _Logger.Error("GetCurrentPowerPlan: PowerGetActiveScheme failed: " + status);
                return string.Empty;
            }

            return ReadFriendlyName((Guid)Marshal.PtrToStructure(activeScheme, typeof(Guid)));
        }

        /// <summary>
        /// Makes the power plan of the given name the active one.
        /// </summary>
        public static Result SetCurrentPowerPlan(string name)
        {
            var scheme = GetPowerPlanGuidByName(name);
            if (scheme == Guid.Empty)
            {
                return SettingsChangeResult.Fail(FailCode.ValueOutOfRange, new DisplayableValue<string>($"Power plan \"{name}\" not found"));
            }

            var status = WindowsDefns.PowerSetActiveScheme(IntPtr.Zero, ref scheme);
            if (status != 0)
            {
                _Logger.Error("SetCurrentPowerPlan: PowerSetActiveScheme failed: " + status);
                return SettingsChangeResult.Fail(FailCode.ValueOutOfRange, new DisplayableValue<string>($"Power plan \"{name}\" could not be activated"));
            }

            return SettingsChangeResult.Success();
        }

        /// <summary>
        /// Gets the id of the power plan of the given name (without regard to case), Guid.Empty when there is none.
        /// </summary>
        public static Guid GetPowerPlanGuidByName(string name)
        {
            for (uint index = 0; ; index++)
            {
                var scheme = Guid.Empty;
                var size = (uint)Marshal.SizeOf(typeof(Guid));
                var status = WindowsDefns.PowerEnumerate(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, WindowsDefns.ACCESS_SCHEME, index, ref scheme, ref size);
                if (status != 0)
                {
                    if (status != WindowsDefns.ERROR_NO_MORE_ITEMS)
                    {
                        _Logger.Error("GetPowerPlanGuidByName: PowerEnumerate failed: " + status);
                    }

                    return Guid.Empty;
                }

                if (string.Equals(ReadFriendlyName(scheme), name, StringComparison.OrdinalIgnoreCase))
                {
                    return scheme;
                }
            }
        }

        private static string ReadFriendlyName(Guid scheme)
        {
            uint size = 0;
            WindowsDefns.PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, null, ref size);
            var buffer = new byte[size];
            var status = WindowsDefns.PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, buffer, ref size);
            if (status != 0)
            {
                _Logger.Error("ReadFriendlyName: PowerReadFriendlyName failed: " + status);
                return string.Empty;
            }

            return Encoding.Unicode.GetString(buffer).TrimEnd('\0');
        }
    }
}

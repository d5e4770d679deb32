/*
 * Reads and writes one DC setting of the active power scheme, identified by the subgroup and
 * setting GUIDs given to the constructor. Each call first fetches the active scheme. ReadValue
 * throws on any nonzero status. SetValue instead logs and returns false, and otherwise writes the
 * value and reapplies the scheme with PowerSetActiveScheme.
 */
using Torritix.Obviria.Logger;
using System;
using System.Runtime.InteropServices;

namespace RalveZa.Plugin.PowerManager.Power
{
    public class PowerDcValueApi : IPowerDcValueApi
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PowerDcValueApi));

        [DllImport("powrprof.dll")]
        private static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, IntPtr schemeGuid);

        private Guid _Subgroup;
        private Guid _Mediagroup;

        private readonly Func<Tuple<uint, IntPtr>> _PowerGetActiveScheme =
            () =>
            {
                var activeScheme = IntPtr.Zero;
                return new Tuple<uint, IntPtr>(WindowsDefns.PowerGetActiveScheme(IntPtr.Zero, ref activeScheme),
                    activeScheme);
            };

        /// <summary>
        /// The data parameter is a copy that the native call fills through ref, so the read value
        /// comes back as the tuple's second item while the caller's variable is unchanged.
        /// </summary>
        private readonly Func<IntPtr, Guid, Guid, uint, Tuple<uint, uint>> _PowerReadDCValueIndex =
            (IntPtr scheme, Guid subgroup, Guid media, uint data) =>
                new Tuple<uint, uint>
                (
                    WindowsDefns.PowerReadDCValueIndex(IntPtr.Zero, scheme, ref subgroup, ref media, ref data),
                    data
                );

        private readonly Func<IntPtr, Guid, Guid, uint, uint> _PowerWriteDCValueIndex =
            (IntPtr scheme, Guid subgroup, Guid media, uint data) =>
                WindowsDefns.PowerWriteDCValueIndex(IntPtr.Zero, scheme, ref subgroup, ref media, data);

        public PowerDcValueApi(Guid subgroup, Guid mediaGroup)
        {
            _Subgroup = subgroup;
            _Mediagroup = mediaGroup;
        }

        /// <summary>
        /// Both failures throw after logging the status: a plain Exception when the scheme lookup
        /// fails, and one with a message when the read fails.
        /// </summary>
        public uint ReadValue()
        {
            var activeScheme = _PowerGetActiveScheme();
            var status = activeScheme.Item1;
            var scheme = activeScheme.Item2;
            if (status != 0)
            {
                _Logger.Error(
                    "CallActiveSchemeApi: Failed to get current power scheme " + status);
                throw new Exception();
            }

            var data = (uint) 0;
            // data is passed by value, so it stays 0 and mValue from the tuple carries the
            // setting.
            var effectivePower =  _PowerReadDCValueIndex(scheme, this._Subgroup, this._Mediagroup, data);
            status = effectivePower.Item1;
            var mValue = effectivePower.Item2;
            if (status != 0)
            {
                _Logger.Error(
                    string.Format("CallActiveSchemeApi: Failed to read {0} {1}", this._Subgroup, this._Mediagroup)
                    + status);
                throw new Exception("CallActiveSchemeApi Failed");
            }

            return mValue;
        }

        public bool SetValue(uint val)
        {
            var activeScheme = _PowerGetActiveScheme();
            var status = activeScheme.Item1;
            var scheme = activeScheme.Item2;

            if (status != 0)
            {
                _Logger.Error(
                    string.Format("SetDcValue: Failed to get current power scheme {0} {1} ", this._Subgroup,
                        this._Mediagroup) + status);
                return false;
            }

            // This write changes the stored DC index. Reapplying the same active scheme below
            // makes the new value take effect.
            status = _PowerWriteDCValueIndex(scheme, this._Subgroup, this._Mediagroup, val);
            if (status != 0)
            {
                _Logger.Error(
                    string.Format("SetDcValue: Failed to set {0} {1} ", this._Subgroup, this._Mediagroup) + +status);
                return false;
            }

            status = PowerSetActiveScheme(IntPtr.Zero, scheme);
            if (status != 0)
            {
                _Logger.Error(
                    string.Format("SetDcValue: Failed to apply {0} {1} ", this._Subgroup, this._Mediagroup) + status);
                return false;
            }

            return true;
        }
    }
}

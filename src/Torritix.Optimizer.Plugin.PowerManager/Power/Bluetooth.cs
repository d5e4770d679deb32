/*
 * Reports and changes Bluetooth state through three Windows routes: the classic radio and device
 * enumeration calls wrapped by WindowsDefns, WMI queries over Win32_PnPEntity that disable or
 * enable Plug and Play devices, and the WinRT Radio and DeviceInformation APIs. GetCurrentState
 * walks each radio and counts those whose info can be read and those with at least one connected
 * device. Disable turns off the non-bthusb Bluetooth devices, waits, then turns off the bthusb
 * ones. Enable handles the bthusb devices first and then enables the others twice, with a wait
 * before each pass. SetState and GetState block on WinRT calls, so callers wait synchronously for
 * the switch or the read.
 */
using Torritix.Obviria.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Threading;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Devices.Radios;

namespace RalveZa.Plugin.PowerManager.Power
{
    public class Bluetooth
    {
        /// <summary>
        /// Entries go under the PowerManager type's logger, which every instance of this class
        /// shares.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PowerManager));
        /// <summary>
        /// Pause in milliseconds between the WMI passes in Disable and Enable. It is static and
        /// protected, so one value applies to every instance and a subclass can change it.
        /// </summary>
        protected static int _WaitInMilliSec = 2000;

        /// <summary>
        /// Each protected virtual wrapper lets a subclass substitute one native call. ScanRadios
        /// and ScanBTDevicesConnected reach the Bluetooth stack only through these wrappers.
        /// </summary>
        protected virtual IntPtr BluetoothFindFirstDevice(ref WindowsDefns.BLUETOOTH_DEVICE_SEARCH_PARAMS BTSearch, ref WindowsDefns.BLUETOOTH_DEVICE_INFO DeviceInfo)
        {
            return WindowsDefns.BluetoothFindFirstDevice(ref BTSearch, ref DeviceInfo);
        }

        protected virtual Boolean BluetoothFindNextDevice(IntPtr FindDeviceHandle, ref WindowsDefns.BLUETOOTH_DEVICE_INFO DeviceInfo)
        {
            return WindowsDefns.BluetoothFindNextDevice(FindDeviceHandle, ref DeviceInfo);
        }

        protected virtual void BluetoothFindDeviceClose(IntPtr FindDeviceHandle)
        {
            WindowsDefns.BluetoothFindDeviceClose(FindDeviceHandle);
        }

        protected virtual IntPtr BluetoothFindFirstRadio(ref WindowsDefns.BLUETOOTH_FIND_RADIO_PARAMS RadioParams, out IntPtr RadioHandle)
        {
            return WindowsDefns.BluetoothFindFirstRadio(ref RadioParams, out RadioHandle);
        }

        protected virtual Boolean BluetoothFindNextRadio(IntPtr RadioParams, out IntPtr RadioHandle)
        {
            return WindowsDefns.BluetoothFindNextRadio(RadioParams, out RadioHandle);
        }
        protected virtual Boolean CloseHandle(IntPtr radio)
        {
            return WindowsDefns.CloseHandle(radio);
        }

        protected virtual UInt32 BluetoothGetRadioInfo(IntPtr RadioHandle, ref WindowsDefns.BLUETOOTH_RADIO_INFO RadioInfo)
        {
            return WindowsDefns.BluetoothGetRadioInfo(RadioHandle, ref RadioInfo);
        }

        /// <summary>
        /// Counts the devices on one radio whose fConnected flag is set, walking the
        /// find-first/find-next list until BluetoothFindNextDevice returns false. Every device
        /// found is logged, but only connected ones raise the count.
        /// </summary>
        private int ScanBTDevicesConnected(IntPtr RadioHandle)
        {
            WindowsDefns.BLUETOOTH_DEVICE_INFO BTDeviceInfo = new WindowsDefns.BLUETOOTH_DEVICE_INFO();
            WindowsDefns.BLUETOOTH_DEVICE_SEARCH_PARAMS BTSearch = new WindowsDefns.BLUETOOTH_DEVICE_SEARCH_PARAMS();

            IntPtr FindDeviceHandle;
            int DeviceCount = 0;
            BTSearch.Initialize();
            BTSearch.fIssueInquiry = false; // Perform live search if true, otherwise return cached values
            // Authenticated, remembered and unknown devices are all requested, so the walk sees
            // every cached device before the loop filters by connection.
            BTSearch.fReturnAuthenticated = true;
            BTSearch.fReturnConnected = true; // Provides the connect state
            BTSearch.fReturnRemembered = true;
            BTSearch.fReturnUnknown = true;
            BTSearch.cTimeoutMultiplier = 10;
            BTSearch.hRadio = RadioHandle;

            BTDeviceInfo.Initialize();
            FindDeviceHandle = BluetoothFindFirstDevice(ref BTSearch, ref BTDeviceInfo);
            // An invalid handle means nothing was found or the search failed; the loop is skipped
            // and 0 is returned.
            if (FindDeviceHandle != WindowsDefns.INVALID_HANDLE_VALUE)
            {
                do
                {
                    _Logger.Debug(string.Format("Radio Device {0} found - Address {1} Name {2} Rem {3} Auth {4} Conn {5}", DeviceCount,
                        BTDeviceInfo.Address, BTDeviceInfo.szName, BTDeviceInfo.fRemembered, BTDeviceInfo.fAuthenticated, BTDeviceInfo.fConnected));
                    // DeviceCount counts only connected devices, so the index in the first log
                    // line is not the list position. With three devices where only the second is
                    // connected, the lines show 0, 0 and then 1.
                    if (BTDeviceInfo.fConnected)
                    {
                        _Logger.Debug(string.Format("Radio Device connected: {0}", DeviceCount));
                        DeviceCount++;
                    }
                }
                while (BluetoothFindNextDevice(FindDeviceHandle, ref BTDeviceInfo));

            }
            // The search handle is closed after the loop, even when BluetoothFindFirstDevice
            // returned an invalid handle.
            BluetoothFindDeviceClose(FindDeviceHandle);
            return DeviceCount;
        }

        /// <summary>
        /// Returns the number of radios found. RadiosOn counts the radios whose
        /// BluetoothGetRadioInfo returned 0, and RadiosConnected counts those of them with a
        /// connected device. For example, take two radios where the first gives its info and has
        /// one connected device and the second fails the info call. The result is 2, with RadiosOn
        /// 1 and RadiosConnected 1.
        /// </summary>
        protected virtual int ScanRadios(out int RadiosOn, out int RadiosConnected)
        {
            IntPtr RadioFindHandle;
            WindowsDefns.BLUETOOTH_FIND_RADIO_PARAMS RadioParams = new WindowsDefns.BLUETOOTH_FIND_RADIO_PARAMS();
            IntPtr RadioHandle;
            int RadioCount = 0;
            RadiosOn = 0;
            RadiosConnected = 0;
            _Logger.Debug("ScanRadios ENTER");
            RadioParams.Initialize();
            RadioFindHandle = BluetoothFindFirstRadio(ref RadioParams, out RadioHandle);
            // A zero handle and an invalid handle are both treated as no radio, so all three
            // counts stay 0.
            if (RadioFindHandle != IntPtr.Zero && RadioFindHandle != WindowsDefns.INVALID_HANDLE_VALUE)
            {
                do
                {
                    WindowsDefns.BLUETOOTH_RADIO_INFO BTRadioInfo = new WindowsDefns.BLUETOOTH_RADIO_INFO();
                    _Logger.Debug(string.Format("Radio found: {0}", RadioCount));
                    // RadioCount is raised after the "Radio found" line and before the later ones.
                    // As a result "Radio found" numbers radios from zero, while "Radio ON" and
                    // "Radio Connected" number them from one.
                    RadioCount++;
                    BTRadioInfo.Initialize();
                    // Zero is the success code. Only radios whose info can be read count as on and
                    // get scanned for connected devices.
                    if (BluetoothGetRadioInfo(RadioHandle, ref BTRadioInfo) == 0)
                    {
                        _Logger.Debug(string.Format("Radio ON: {0}", RadioCount));
                        RadiosOn++;
                        if (ScanBTDevicesConnected(RadioHandle) > 0)
                        {
                            _Logger.Debug(string.Format("Radio Connected: {0}", RadioCount));
                            RadiosConnected++;
                        }
                    }
                    // Each radio handle is closed inside the loop, before BluetoothFindNextRadio
                    // writes the next one into the same variable.
                    CloseHandle(RadioHandle);
                }
                while (BluetoothFindNextRadio(RadioFindHandle, out RadioHandle));
            }
            BluetoothFindDeviceClose(RadioFindHandle);
            return RadioCount;
        }

        /// <summary>
        /// Always returns true. The counts come from ScanRadios, and any exception from the native
        /// calls reaches the caller.
        /// </summary>
        public bool GetCurrentState(out int Radios, out int RadiosOn, out int RadiosConnected)
        {
            Radios = 0;
            RadiosOn = 0;
            RadiosConnected = 0;
            Radios = ScanRadios(out RadiosOn, out RadiosConnected);
            return true;
        }

        /// <summary>
        /// Runs a WQL query in the given WMI scope and returns the result collection. Connection or
        /// query errors surface from Get, inside the callers' try blocks.
        /// </summary>
        private ManagementObjectCollection GetManagementObject(string scp, string query)
        {
            ManagementScope ManagementScopeObj = new ManagementScope(scp);
            SelectQuery SelectQueryObj = new SelectQuery(query);
            ManagementObjectSearcher MgmtObjSearch = new ManagementObjectSearcher(ManagementScopeObj, SelectQueryObj);
            return MgmtObjSearch.Get();
        }

        /// <summary>
        /// Disables, one by one, each Bluetooth-class PnP device whose service is not bthusb. The
        /// first failing Disable call is logged and returns false, so devices already handled stay
        /// disabled and later ones are untouched. An empty result returns true.
        /// </summary>
        public bool DisableDevices()
        {
            _Logger.Debug("DisableDevices");
            ManagementObjectCollection SelectQueryCollection;
            try
            {
                SelectQueryCollection = GetManagementObject(("\\\\" + (Environment.MachineName + "\\root\\CIMV2")), 
                    "SELECT * FROM Win32_PnPEntity where PNPClass = 'BlueTooth' and Service != 'bthusb'");
            }
            catch (Exception ex)
            {
                _Logger.Error("BT Search failed", ex);
                return false;
            }
            foreach (ManagementObject mo in SelectQueryCollection)
            {
                var name = mo.Properties["Caption"].Value;
                Console.WriteLine(string.Format("BT: {0}", name));
                try
                {
                    // Disable is a WMI method on Win32_PnPEntity. RebootNeeded, read from its
                    // output parameters, is only logged.
                    var Results = mo.InvokeMethod("Disable", null, null);
                    _Logger.Debug(string.Format("Reboot needed = {0}", Results["RebootNeeded"]));
                }
                catch (Exception ex)
                {
                    _Logger.Error(string.Format("BT disable failed: {0}", name), ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Disables the other devices first and ignores the DisableDevices result. It then waits
        /// _WaitInMilliSec and disables the devices served by bthusb. The return value reflects
        /// only this second pass.
        /// </summary>
        public bool Disable()
        {
            DisableDevices();
            System.Threading.Thread.Sleep(_WaitInMilliSec);
            ManagementObjectCollection SelectQueryCollection;
            try
            {
                SelectQueryCollection = GetManagementObject(("\\\\" + (Environment.MachineName + "\\root\\CIMV2")), 
                    "SELECT * FROM Win32_PnPEntity where PNPClass = 'BlueTooth' and Service = 'bthusb'");
            }
            catch (Exception ex)
            {
                _Logger.Error("BT Search failed", ex);
                return false;
            }
            foreach (ManagementObject mo in SelectQueryCollection)
            {
                var name = mo.Properties["Caption"].Value;
                Console.WriteLine(string.Format("BT: {0}", name));
                try
                {
                    var Results = mo.InvokeMethod("Disable", null, null);
                    _Logger.Debug(string.Format("Reboot needed: {0}", Results["RebootNeeded"]));
                }
                catch (Exception ex)
                {
                    _Logger.Error(string.Format("BT disable failed: {0}", name), ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Mirrors DisableDevices, calling Enable on the non-bthusb Bluetooth devices and returning
        /// false at the first failure.
        /// </summary>
        public bool EnableDevices()
        {
            _Logger.Debug("EnableDevices");
            ManagementObjectCollection SelectQueryCollection;
            try
            {
                SelectQueryCollection = GetManagementObject(("\\\\" + (Environment.MachineName + "\\root\\CIMV2")), 
                    "SELECT * FROM Win32_PnPEntity where PNPClass = 'BlueTooth' and Service != 'bthusb'");
            }
            catch (Exception ex)
            {
                _Logger.Error("BT Search failed", ex);
                return false;
            }
            foreach (ManagementObject mo in SelectQueryCollection)
            {
                var name = mo.Properties["Caption"].Value;
                Console.WriteLine(string.Format("BT: {0}", name));
                try
                {
                    var Results = mo.InvokeMethod("Enable", null, null);
                    _Logger.Debug(string.Format("Reboot needed: {0}", Results["RebootNeeded"]));
                }
                catch (Exception ex)
                {
                    _Logger.Error(string.Format("BT enabled failed: {0}", name), ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Enables the bthusb devices first. Only if all of them succeed does it run EnableDevices,
        /// twice, with a pause before each pass. The results of those two passes are ignored, so a
        /// clean first phase returns true.
        /// </summary>
        public bool Enable()
        {
            ManagementObjectCollection SelectQueryCollection;
            try
            {
                SelectQueryCollection = GetManagementObject(("\\\\" + (Environment.MachineName + "\\root\\CIMV2")), 
                    "SELECT * FROM Win32_PnPEntity where PNPClass = 'BlueTooth' and Service = 'bthusb'");
            }
            catch (Exception ex)
            {
                _Logger.Error("BT Search failed", ex);
                return false;
            }
            foreach (ManagementObject mo in SelectQueryCollection)
            {
                var name = mo.Properties["Caption"].Value;
                Console.WriteLine(string.Format("BT: {0}", name));
                try
                {
                    var Results = mo.InvokeMethod("Enable", null, null);
                    _Logger.Debug(string.Format("Reboot needed: {0}", Results["RebootNeeded"]));
                }
                catch (Exception ex)
                {
                    _Logger.Error(string.Format("BT enable failed: {0}", name), ex);
                    return false;
                }
            }
            Thread.Sleep(_WaitInMilliSec);
            EnableDevices();
            Thread.Sleep(_WaitInMilliSec);
            EnableDevices();
            return true;
        }

        /// <summary>
        /// Blocks until SetRadioState finishes. An exception inside it reaches the caller wrapped
        /// in an AggregateException from Wait.
        /// </summary>
        public bool SetState(bool switch_on)
        {
            var setState = SetRadioState(switch_on);
            setState.Wait();
            return setState.Result;
        }

        /// <summary>
        /// Switches the Bluetooth radios one at a time and stops with false at the first radio
        /// whose access status is not Allowed. Radios earlier in the list keep their new state. An
        /// empty radio list also gives false. The method has no await, so it runs synchronously and
        /// returns a completed task.
        /// </summary>
        protected virtual async Task<bool> SetRadioState(bool on)
        {
            var radios = GetRadio();
            var cnt = 0;
            foreach (var radio in radios)
            {
                _Logger.Debug("Radio: " + radio.Name + ": " + radio.Kind.ToString() + ": " + radio.State.ToString());
                cnt++;
                // Blocking on .Result makes each switch finish before the next radio is tried.
                var result = radio.SetStateAsync(on ? RadioState.On : RadioState.Off).AsTask().Result;
                if (result != RadioAccessStatus.Allowed)
                {
                    _Logger.Error("Radio status after setState: " + result.ToString());
                    return false;
                }
            }

            if (cnt == 0)
            {
                _Logger.Error("No bluetooth radios found");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a list of all Bluetooth radios on the current platform.
        /// </summary>
        protected virtual IEnumerable<Radio> GetRadio()
        {
            // Blocks on GetRadiosAsync. The Where filter is lazy, so each enumeration of the
            // returned sequence filters the same radio list again.
            return Radio.GetRadiosAsync().AsTask().Result.Where(x => x.Kind == RadioKind.Bluetooth);
        }

        /// <summary>
        /// Reports whether at least one Bluetooth radio is on. The sequence is enumerated twice,
        /// once by Count for the log and once by Any.
        /// </summary>
        protected virtual async Task<bool> IsAnyRadioOn()
        {
            var all = GetRadio();
            _Logger.Debug((all.Count()).ToString() + " radios found");
            return all.Any(x => x.State == RadioState.On);
        }

        /// <summary>
        /// Populates adapter_enabled and radio_on.
        /// Return true if no error.
        /// </summary>
        public bool GetState(out bool adapter_enabled, out bool radio_on)
        {
            adapter_enabled = false;
            radio_on = false;

            try
            {
                // Neither helper awaits, so both tasks are already complete and WaitAll only
                // rethrows a fault. The catch turns any fault into false, with both outputs left
                // false.
                var onTask = IsAnyRadioOn();
                var enabledTask = GetAdapterEnabledState();
                Task.WaitAll(onTask, enabledTask);
                radio_on = onTask.Result;
                _Logger.Debug("GetState: Radio ON: " +  onTask.Result.ToString());
                adapter_enabled = enabledTask.Result;
                _Logger.Debug("GetState: Adapter enabled: " + enabledTask.Result.ToString());
                return true;
            }
            catch (Exception exc)
            {
                _Logger.Error("Unexpected error in GetState", exc);
                return false;
            }
        }

        protected virtual IEnumerable<DeviceInformation> GetDeviceCollection()
        {
            return DeviceInformation.FindAllAsync(BluetoothAdapter.GetDeviceSelector()).AsTask().Result;
        }
 
        /// <summary>
        /// Lists the Bluetooth adapter devices, blocking on FindAllAsync. GetAdapterEnabledState
        /// reads the list through this field.
        /// </summary>
        private Func<DeviceInformationCollection> Devices
            = () => DeviceInformation.FindAllAsync(BluetoothAdapter.GetDeviceSelector()).AsTask().Result;

        /// <summary>
        /// Helper method that returns the Enabled state of Bluetooth adapter.
        ///
        /// Will return false if no Bluetooth devices are found.
        /// </summary>
        protected virtual async Task<bool> GetAdapterEnabledState()
        {
            // True when at least one adapter reports IsEnabled. An empty list gives false, and
            // enumeration errors are logged and also give false.
            try
            {
                return Devices().Any(t => t.IsEnabled);
            }
            catch (Exception exc)
            {
                _Logger.Error("Unexpected error in GetAdapterEnabledState", exc);
                return false;
            }
        }
    }
}

// Part of the WinRT stand-in: the Bluetooth adapters of this machine as Windows' PnP manager knows them, that is the
// Win32_PnPEntity devices of class Bluetooth driven by the USB Bluetooth driver (bthusb) in the WMI stand-in; an adapter
// is enabled while Device Manager has not disabled it (ConfigManagerErrorCode 22).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Windows.Devices.Bluetooth
{
    internal static class BluetoothDevices
    {
        internal static List<ManagementBaseObject> Adapters()
        {
            using (var searcher = new ManagementObjectSearcher(new ManagementScope(@"root\cimv2"),
                new SelectQuery("SELECT * FROM Win32_PnPEntity WHERE PNPClass = 'Bluetooth' AND Service = 'bthusb'")))
            {
                return searcher.Get().Cast<ManagementBaseObject>().ToList();
            }
        }

        internal static bool IsEnabled(ManagementBaseObject adapter)
        {
            return Convert.ToUInt32(adapter["ConfigManagerErrorCode"]) != 22;
        }
    }
}

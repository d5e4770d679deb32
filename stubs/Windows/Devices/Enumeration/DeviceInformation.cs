// Stands in for the WinRT Windows.Devices.Enumeration.DeviceInformation: FindAllAsync answers the Bluetooth adapter
// selector (BluetoothAdapter.GetDeviceSelector) with the adapters of this machine (see BluetoothDevices).
using System;
using System.Linq;
using Windows.Devices.Bluetooth;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformation
    {
        internal DeviceInformation(string id, string name, bool isEnabled)
        {
            Id = id;
            Name = name;
            IsEnabled = isEnabled;
        }

        public string Id { get; }

        public string Name { get; }

        public bool IsEnabled { get; }

        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(string aqsFilter)
        {
            if (aqsFilter != BluetoothAdapter.GetDeviceSelector())
            {
                throw new NotSupportedException("Device selector not provided: " + aqsFilter);
            }

            var devices = BluetoothDevices.Adapters()
                .Select(a => new DeviceInformation((string)a["DeviceID"], (string)a["Caption"], BluetoothDevices.IsEnabled(a)))
                .ToList();
            return new CompletedOperation<DeviceInformationCollection>(new DeviceInformationCollection(devices));
        }
    }
}

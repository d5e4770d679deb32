// Stands in for the WinRT Windows.Devices.Enumeration.DeviceInformationCollection: the devices FindAllAsync found.
using System.Collections;
using System.Collections.Generic;

namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformationCollection : IReadOnlyList<DeviceInformation>
    {
        private readonly List<DeviceInformation> _Devices;

        internal DeviceInformationCollection(List<DeviceInformation> devices)
        {
            _Devices = devices;
        }

        public int Count => _Devices.Count;

        public DeviceInformation this[int index] => _Devices[index];

        public IEnumerator<DeviceInformation> GetEnumerator()
        {
            return _Devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

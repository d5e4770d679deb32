// Stands in for the WinRT Windows.Devices.Radios.Radio: the radios of this machine are those of its enabled Bluetooth
// adapters (see BluetoothDevices; a disabled adapter has no radio); each is on until switched off, and keeps its state,
// by adapter, for the life of the process, as Windows keeps it while the adapter is present.
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Bluetooth;
using Windows.Foundation;

namespace Windows.Devices.Radios
{
    public sealed class Radio
    {
        private static readonly Dictionary<string, RadioState> _States = new Dictionary<string, RadioState>();

        private readonly string _DeviceId;

        private Radio(string deviceId, string name)
        {
            _DeviceId = deviceId;
            Name = name;
        }

        public string Name { get; }

        public RadioKind Kind => RadioKind.Bluetooth;

        public RadioState State
        {
            get
            {
                lock (_States)
                {
                    return _States.TryGetValue(_DeviceId, out var state) ? state : RadioState.On;
                }
            }
        }

        public static IAsyncOperation<IReadOnlyList<Radio>> GetRadiosAsync()
        {
            IReadOnlyList<Radio> radios = BluetoothDevices.Adapters()
                .Where(BluetoothDevices.IsEnabled)
                .Select(a => new Radio((string)a["DeviceID"], (string)a["Caption"]))
                .ToList();
            return new CompletedOperation<IReadOnlyList<Radio>>(radios);
        }

        public IAsyncOperation<RadioAccessStatus> SetStateAsync(RadioState value)
        {
            if (value != RadioState.On && value != RadioState.Off)
            {
                return new CompletedOperation<RadioAccessStatus>(RadioAccessStatus.DeniedBySystem);
            }

            lock (_States)
            {
                _States[_DeviceId] = value;
            }

            return new CompletedOperation<RadioAccessStatus>(RadioAccessStatus.Allowed);
        }
    }
}

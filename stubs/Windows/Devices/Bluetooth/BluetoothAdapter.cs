// Stands in for the WinRT Windows.Devices.Bluetooth.BluetoothAdapter: the device selector (AQS) of the Bluetooth
// adapters, the interface class GUID_BTHPORT_DEVICE_INTERFACE, which DeviceInformation.FindAllAsync answers.
namespace Windows.Devices.Bluetooth
{
    public sealed class BluetoothAdapter
    {
        internal const string InterfaceClass = "{0850302A-B344-4FDA-9BE9-90576B8D46F0}";

        public static string GetDeviceSelector()
        {
            return "System.Devices.InterfaceClassGuid:=\"" + InterfaceClass + "\"";
        }
    }
}

// Stands in for the WinRT Windows.Devices.Radios.RadioKind.
namespace Windows.Devices.Radios
{
    public enum RadioKind
    {
        Other = 0,
        WiFi = 1,
        MobileBroadband = 2,
        Bluetooth = 3,
        FM = 4
    }
}

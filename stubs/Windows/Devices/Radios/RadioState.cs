// Stands in for the WinRT Windows.Devices.Radios.RadioState.
namespace Windows.Devices.Radios
{
    public enum RadioState
    {
        Unknown = 0,
        On = 1,
        Off = 2,
        Disabled = 3
    }
}

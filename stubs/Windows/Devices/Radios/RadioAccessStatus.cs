// Stands in for the WinRT Windows.Devices.Radios.RadioAccessStatus.
namespace Windows.Devices.Radios
{
    public enum RadioAccessStatus
    {
        Unspecified = 0,
        Allowed = 1,
        DeniedByUser = 2,
        DeniedBySystem = 3
    }
}

// Stands in for System.Windows.Forms.SystemInformation (Mono's Windows Forms does not implement PowerStatus): the
// power status of this machine, from kernel32's GetSystemPowerStatus as on Windows.
namespace System.Windows.Forms
{
    public static class SystemInformation
    {
        public static PowerStatus PowerStatus => new PowerStatus();
    }
}

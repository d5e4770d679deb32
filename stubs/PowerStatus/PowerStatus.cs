// Stands in for System.Windows.Forms.PowerStatus (Mono's Windows Forms does not implement it): kernel32's
// GetSystemPowerStatus read when asked, as on Windows.
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    public class PowerStatus
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SystemPowerStatus
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte SystemStatusFlag;
            public int BatteryLifeTime;
            public int BatteryFullLifeTime;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetSystemPowerStatus(out SystemPowerStatus status);

        internal PowerStatus()
        {
        }

        public BatteryChargeStatus BatteryChargeStatus => (BatteryChargeStatus)Read().BatteryFlag;

        public float BatteryLifePercent => Read().BatteryLifePercent / 100f;

        private static SystemPowerStatus Read()
        {
            GetSystemPowerStatus(out SystemPowerStatus status);
            return status;
        }
    }
}

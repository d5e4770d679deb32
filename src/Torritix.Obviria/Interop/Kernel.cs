using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    ///     kernel32 functions and structures.
    /// </summary>
    public static class Kernel
    {
        public enum ACLineStatus : byte
        {
            Online = 1,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SystemPowerStatus
        {
            public ACLineStatus LineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte SystemStatusFlag;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetSystemPowerStatus(out SystemPowerStatus powerStatus);

        [DllImport("kernel32.dll")]
        public static extern uint WTSGetActiveConsoleSessionId();
    }
}

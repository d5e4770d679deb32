using System;

namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// User Selectable Thermal Table modes, one bit each as the BIOS reports the supported ones.
    /// </summary>
    [Flags]
    public enum ThermalMode
    {
        Balanced = 0x01,
        Cool = 0x02,
        Quiet = 0x04,
        Ultra = 0x08,
        Battery = 0x10,
        GraphicsOptimized = 0x20
    }
}

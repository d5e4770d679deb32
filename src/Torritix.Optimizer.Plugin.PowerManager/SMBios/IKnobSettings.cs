using System.Collections.Generic;

namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// The thermal knob of the PowerManager plugin: the User Selectable Thermal Table.
    /// </summary>
    internal interface IKnobSettings
    {
        List<ThermalMode> GetSupportedThermalMode();

        object GetThermalMode();

        void SetThermalMode(object value);
    }
}

using Torritix.Obviria.Logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// Reads and sets the User Selectable Thermal Table through the BIOS DA calls.
    /// </summary>
    internal sealed class KnobSettings : IKnobSettings
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(KnobSettings));

        private readonly IDACallInterface _DACallInterface;

        public KnobSettings() : this(new DACallInterface())
        {
        }

        public KnobSettings(IDACallInterface daCallInterface)
        {
            _DACallInterface = daCallInterface;
        }

        /// <summary>
        /// Gets the thermal modes the BIOS supports, none when it has no thermal table.
        /// </summary>
        public List<ThermalMode> GetSupportedThermalMode()
        {
            var thermalTable = _DACallInterface.GetUserSelectableThermalTable();
            if (thermalTable == null)
            {
                return new List<ThermalMode>();
            }

            return ((ThermalMode[])Enum.GetValues(typeof(ThermalMode)))
                .Where(mode => thermalTable.SupportedThermalModes.HasFlag(mode))
                .ToList();
        }

        /// <summary>
        /// Gets the name of the current thermal mode, or an empty string when the BIOS does not give it.
        /// </summary>
        public object GetThermalMode()
        {
            var thermalTable = _DACallInterface.GetUserSelectableThermalTable();
            return thermalTable?.ThermalMode.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Sets the thermal mode named by the value.
        /// </summary>
        public void SetThermalMode(object value)
        {
            var thermalMode = (ThermalMode)Enum.Parse(typeof(ThermalMode), value.ToString());
            if (!_DACallInterface.SetUserSelectableThermalTable(thermalMode))
            {
                _Logger.Error("SetThermalMode: Unable to set thermal mode " + thermalMode);
                throw new InvalidOperationException("Unable to set the thermal mode " + thermalMode);
            }
        }
    }
}

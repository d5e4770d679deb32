using RalveZa.BiosIntf;
using System;


namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// Contains all of the information provided by the USTT command
    /// </summary>
    internal class ThermalTable : IDACommandData
    {
        public const ushort USTT_DA_CLASS_17 = 0x0011;
        public const ushort USTT_SELECTOR_VALUE = 0x0013;

        public const int MINIMUM_THERMAL_TABLES_BUFFER_SIZE = 36;

        public const ThermalMode ALL_THERMAL_TABLES_SUPPORTED =
                                                                    ThermalMode.GraphicsOptimized |
                                                                    ThermalMode.Battery |
                                                                    ThermalMode.Ultra |
                                                                    ThermalMode.Quiet |
                                                                    ThermalMode.Cool |
                                                                    ThermalMode.Balanced;
        /// <summary>
        /// Gets the thermal tables status of the DA command.
        /// </summary>
        public CommandReturnCode Status { get; set; } = CommandReturnCode.Unknown;

        /// <summary>
        /// Gets the supported thermal modes.
        /// </summary>
        public ThermalMode SupportedThermalModes { get; private set; }

        /// <summary>
        /// Gets the thermal mode
        /// </summary>
        public ThermalMode ThermalMode { get; set; }

        /// <summary>
        /// Gets the fan failure mode
        /// </summary>
        public FanFailureMode FanFailureMode { get; set; }


        /// <summary>
        /// The DA_Class for the USTT command.
        /// </summary>
        public ushort DAClass
        {
            get
            {
                return USTT_DA_CLASS_17;
            }
        }

        /// <summary>
        /// The DA_Selector for the USTT command.
        /// </summary>
        public ushort DASelector
        {
            get
            {
                return USTT_SELECTOR_VALUE;
            }
        }

        public ThermalTableCommandType Type { get; set; }

        /// <summary>
        /// Translates the ThermalTables command into MarshalBiosData for use with the Asimov DACI call.
        /// </summary>
        /// <returns>MarshalBiosData struct.</returns>
        public MarshalBiosData AsBiosData()
        {
            // Type and ThermalMode must be set before this call, since they are sent as the first
            // two arguments.
            MarshalBiosData biosData = new MarshalBiosData
            {
                // fill in the data for the thermal tables command
                cbRes1 = -3,
                cbArg1 = (uint)Type,
                cbArg2 = (uint)ThermalMode,
                cbArg3 = 0,
                cbArg4 = 0
            };

            return biosData;
        }

        /// <summary>
        /// Parses the MarshalBiosData into property values.
        /// </summary>
        /// <param name="biosData">MarshalBiosData struct.</param>
        public void ParseBiosData(MarshalBiosData biosData)
        {
            // Status is read back from cbRes1, the same field AsBiosData presets.
            Status = (CommandReturnCode)biosData.cbRes1;

            // On any failure status, every other property keeps its previous value.
            if (Status != CommandReturnCode.Success)
            {
                return;
            }

            // Read supported Thermal modes
            byte[] supportedModesBytes = BitConverter.GetBytes(biosData.cbRes2);
            if (supportedModesBytes.Length == 0)
            {
                // Sometimes SMBios doesn't return the data we need
            }
            else if (supportedModesBytes[0] <= 63)
            {
                SupportedThermalModes = (ThermalMode)supportedModesBytes[0];
            }
            else
            {
                // Parsing continues after this, so the current mode and fan failure mode are still
                // read.
                Status = CommandReturnCode.InvalidInterfaceBuffer;
            }

            // Read current thermal mode.
            byte[] resultBytes = BitConverter.GetBytes(biosData.cbRes3);

            if (resultBytes.Length == 0)
            {
                // Sometimes SMBios doesn't return the data we need
            }
            else
            {
                // The current mode must be 0 to 8. Otherwise ThermalMode keeps its previous value
                // and Status becomes InvalidInterfaceBuffer, but parsing goes on.
                if (resultBytes[0] <= 8)
                {
                    ThermalMode = (ThermalMode)resultBytes[0];
                }
                else
                {
                    Status = CommandReturnCode.InvalidInterfaceBuffer;
                }

                // The fan failure mode comes from the fourth byte of cbRes3 in machine byte order,
                // and it is read even when the mode byte was rejected.
                FanFailureMode = (FanFailureMode)resultBytes[3];
            }
        }
    }
}

using Torritix.Obviria.Logger;
using RalveZa.BiosIntf;
using System;

namespace RalveZa.Plugin.PowerManager.SMBios
{

    /// <summary>
    /// Class to Execute DACI commands for SMBios
    /// </summary>
    internal sealed class DACallInterface : IDACallInterface
    {

        internal delegate BiosIntfStatus ExecuteDACIReturns(ushort cbClass,
                                              ushort cbSelector,
                                              ref MarshalBiosData biosData);


        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DACallInterface));

        /// <summary>
        /// Delegate that executes the DACI command through BiosIntfAgent.
        /// </summary>
        private readonly ExecuteDACIReturns _ExecuteDACI = (ushort cbClass,
                                                            ushort cbSelect,
                                                            ref MarshalBiosData data)
                                                            => BiosIntfAgent.ExecuteDACI(cbClass,
                                                                                         cbSelect,
                                                                                         ref data);

        /// <summary>
        /// Executes the dynamic thermal ustt command for getting the ustt table.
        /// </summary>
        public ThermalTable GetUserSelectableThermalTable()
        {
            IDACommandData commandData = new ThermalTable()
            {
                Type = ThermalTableCommandType.Get
            };

            if (!ExecuteDACommand(ref commandData))
            {
                _Logger.Error("GetUserSelectableThermalTable: Unable to execute DA Thermal Table command");
                return null;
            }

            if ((CommandReturnCode)commandData.Status != CommandReturnCode.Success)
            {
                _Logger.Error("GetUserSelectableThermalTable: Unable to retrieve USTT information");
                return null;
            }

            return commandData as ThermalTable;
        }

        /// <summary>
        /// Sets the User Selectable Thermal Table
        /// for dynamic thermal tables feature
        /// </summary>
        /// <param name="thermalMode">ustt mode to be applied</param>
        /// <returns>true if command is executed without any error, false otherwise</returns>
        public bool SetUserSelectableThermalTable(ThermalMode thermalMode)
        {
            IDACommandData commandData = new ThermalTable()
            {
                Type = ThermalTableCommandType.Set,
                ThermalMode = thermalMode
            };

            if (!ExecuteDACommand(ref commandData))
            {
                _Logger.Error("SetUserSelectableThermalTable: Unable to execute DA command");
                return false;
            }

            if ((CommandReturnCode)commandData.Status != CommandReturnCode.Success)
            {
                _Logger.Error("SetUserSelectableThermalTable: Unable to set USTT.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Executes the DACI command through the BIOS interface.
        /// </summary>
        /// <param name="commandData">Instance of the commandData to execute.</param>
        /// <returns>true if the command was executed successfully, false otherwise.</returns>
        private bool ExecuteDACommand(ref IDACommandData commandData)
        {
            try
            {
                MarshalBiosData marshalBiosData = commandData.AsBiosData();

                BiosIntfStatus status = _ExecuteDACI(commandData.DAClass,
                                                                commandData.DASelector,
                                                                ref marshalBiosData);

                if (status == BiosIntfStatus.SUCCESS)
                {
                    commandData.ParseBiosData(marshalBiosData);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                _Logger.Error("ExecuteDACommand: Failed to execute command ", ex);
                return false;
            }
        }
    }
}

using RalveZa.Contract;
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery
{
    /// <summary>
    /// Controls interfacing with the battery device.
    /// </summary>
    public interface IBatteryController
    {
        /// <summary>
        /// Determines if the battery device exists and 
        /// initializes the battery device
        /// </summary>
        /// <returns></returns>
        bool Initialize();

        /// <summary>
        /// Un-Initializes the battery device
        /// </summary>
        void Uninitialize();

        /// <summary>
        /// Determine if system has batteries
        /// </summary>
        /// <returns>
        /// True if battery devices exists
        /// </returns>
        bool BatteryExisted();

        /// <summary>
        /// Determine if system has analytics support
        /// </summary>
        /// <returns>
        /// True if Battery Analytics support exists on system.
        /// </returns>
        bool BmuSupported();

        /// <summary>
        /// Get all tables containing at least one diff in Battery Data.
        /// </summary>
        /// <returns>A string mapping the table number and table diff.</returns>
        string[] GetLatestDiffTables();

        /// <summary>
        /// Compare the BMU data with the latest table data.
        /// </summary>
        /// <returns>True if success; otherwise false.</returns>
        bool SetLatestDiffTables(object value);

        /// <summary>
        /// Set Battery table5 with data read from supabrain file.
        /// </summary>
        /// <returns>True if success; othwerwise false.</returns>
        bool SetOldTable5Data(object value);

        /// <summary>
        /// Get old Battery data from supabrain file.
        /// </summary>
        /// <returns>A string containing old BMU data for the latest system.</returns>
        string GetOldTable5Data();

        /// <summary>
        /// Save battery data to supabrain file when performing a secure reset.
        /// </summary>
        /// <param name="value">Data to be written into the supabrain file.</param>
        /// <returns>True if the write is successful; otherwise false</returns> 
        bool SetBMUData(object value);

        /// <summary>
        /// Get new Battery BMU data from DIAG BIOS.
        /// </summary>
        /// <returns>A string containing new BMU data for the latest system.</returns>
        string GetBMUData();

        /// <summary>
        /// Get raw Battery BMU data from DIAG BIOS.
        /// </summary>
        /// <returns>A string containing raw BMU data for the latest system.</returns>
        string GetRawBmuData();

        /// <summary>
        /// Get the charging mode for the battery
        /// </summary>
        /// <returns>The charging mode for the battery</returns>
        ChargingModes GetChargeMode();

        /// <summary>
        /// Set the charging mode for the battery
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        Result SetChargeMode(object value);

        /// <summary>
        /// Get all table diffs along with the TKN and CTKN, BMU data as a string. 
        /// </summary>
        /// <returns>A string containing the table diffs, TKN and CTKN, BMU data, Latest Diff tables.</returns>
        string[] GetBMUDataTableDiffs();

        /// <summary>
        /// Set Battery data table diffs read from the supabrain file.
        /// </summary>
        /// <param name="value">Data read from the supabrain file.</param>
        /// <returns>True if successful; otherwise false</returns>
        bool SetBMUDataTableDiffs(object value);

        /// <summary>
        /// Get the battery EPPID from the battery device.
        /// </summary>
        /// <returns>The Hex string with the EPPID.  Returns an empty string on failure</returns>
        string GetEPPID();

        /// <summary>
        /// Set the EPPID to the battery device.
        /// </summary>
        /// <param name="value">The EPPID to set</param>
        /// <returns>True of success false on failure</returns>
        bool SetEPPID(object value);
    }
}

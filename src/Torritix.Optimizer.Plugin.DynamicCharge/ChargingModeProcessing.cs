/*
 * Converts eight comma-separated diff tables into lists of unsigned 64-bit numbers and passes
 * them, in a fixed order, to a table processor and then an ML-input processor, both writing to the
 * same open stream. The combined dock and capsule duration is written between the second table
 * step and the remaining table steps, so the output field order follows the call sequence in
 * WriteChargingInformation. It returns false when the table count is not eight or when that direct
 * write throws, and true otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RalveZa.Plugin.DynamicCharge
{
    public class ChargingModeProcessing
    {
        /// <summary>
        /// Both collaborators are created once by the constructor and shared by every
        /// WriteChargingInformation call.
        /// </summary>
        private IProcessTable _processTable;
        private IMLInputParameter _MLInputParameter;

        public ChargingModeProcessing()
        {
            _processTable = new ProcessTable();
            _MLInputParameter = new MLInputParameter();
        }

        /// <summary>
        /// Write all Charging information to the file
        /// </summary>
        /// <param name="diffTables"></param>
        /// <param name="MlFileStream"></param>
        /// <param name="BmuVersion"></param>
        /// <returns></returns>
        public bool WriteChargingInformation(List<string> diffTables, StreamWriter MlFileStream, string BmuVersion)
        {
            // 8 diff tables are expected
            if (diffTables.Count != 8)
            {
                // Something wrong ignore
                return false;
            }

            // calculate table1, table2, table3, table4
            var unsignedArrays = ConvertToUlongArrays(diffTables);
            // The value returned here is kept and added to the ProcessTable2 result before being
            // written.
            var dockDuration = _processTable.ProcessTable1(MlFileStream, unsignedArrays);

            _processTable.ProcessTrueDCTime(MlFileStream, unsignedArrays, BmuVersion);

            var capsuleDuration = _processTable.ProcessTable2(MlFileStream, unsignedArrays);

            try
            {
                // Writes the sum followed by a comma, making it one field of the comma-separated
                // output; e.g. dock 120 and capsule 30 write "150,". Only this write is guarded,
                // and a failure returns false before any table 3/4 or ML values are written.
                MlFileStream.Write((dockDuration + capsuleDuration).ToString() + ",");
            }
            catch
            {
                return false;
            }

            // The order of these calls fixes the order of their fields in the output.
            _processTable.ProcessTable3A(MlFileStream, unsignedArrays);
            _processTable.ProcessTable3B(MlFileStream, unsignedArrays);
            _processTable.ProcessTable4A(MlFileStream, unsignedArrays);
            _processTable.ProcessTable4B(MlFileStream, unsignedArrays);

            // Calculate the MlInput values

            _MLInputParameter.ProcessTimeInRest(MlFileStream, unsignedArrays, BmuVersion);
            _MLInputParameter.ProcessTimeInFastCharge(MlFileStream, unsignedArrays, BmuVersion);
            _MLInputParameter.ProcessTimeInStdCharge(MlFileStream, unsignedArrays, BmuVersion);
            _MLInputParameter.ProcessTimeInTopOff(MlFileStream, unsignedArrays, BmuVersion);
            _MLInputParameter.ProcessTimeInNVDC(MlFileStream, unsignedArrays, BmuVersion);
            // The only ML step here that is not given BmuVersion.
            _MLInputParameter.ProcessDcEventsGt3Hrs(MlFileStream, unsignedArrays);
            _MLInputParameter.ProcessDischargeEventsEndBelow5Pct(MlFileStream, unsignedArrays, BmuVersion);
            _MLInputParameter.ProcessDischargeEventsEndBelow30Pct(MlFileStream, unsignedArrays, BmuVersion);
            _MLInputParameter.ProcessDischargeEventsEndBelow60Pct(MlFileStream, unsignedArrays, BmuVersion);

            return true;
        }

        /// <summary>
        /// Convert the diff Table from string to ulong
        /// </summary>
        /// <param name="diffTables"></param>
        /// <returns> return list of List of ulong</returns>
        private List<List<ulong>> ConvertToUlongArrays(List<string> diffTables)
        {
            // One inner list per diff table, kept in input order so index i matches the i-th
            // string.
            var unsignedLongArray = new List<List<ulong>>();

            foreach (var diffTable in diffTables)
            {
                var ulArray = new List<ulong>();
                // Each table is split on commas; e.g. "5,0,12" becomes the items 5, 0 and 12.
                var str1DArray = diffTable.Split(',');

                foreach (var item in str1DArray)
                {
                    // Convert.ToUInt64 throws on empty, non-numeric, negative or too-large items
                    // (e.g. "1,,2" fails on the empty middle item). Nothing here or in
                    // WriteChargingInformation catches it, so the exception leaves the caller.
                    ulArray.Add(Convert.ToUInt64(item));
                }

                unsignedLongArray.Add(ulArray);
            }

            return unsignedLongArray;
        }
    }
}

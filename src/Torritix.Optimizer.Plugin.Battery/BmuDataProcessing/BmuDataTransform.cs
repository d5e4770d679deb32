/*
 * Turns a raw BMU dump into eight comma-separated decimal tables and, when earlier tables are
 * supplied, into value-by-value differences against them. GetTableDiffs picks a parsing layout
 * from the version found in the dump. It then calls BmuRawDataProcessing to strip, slice and
 * decode the dump, collapses table index 6 with ProcessTable5, and subtracts the previous tables
 * with compareTables. As a side effect it stores the chosen layout version in
 * PersistentSettings.Batman3Version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Obviria.Logger;

namespace RalveZa.Plugin.Battery.BmuDataProcessing
{
    public class BmuDataTransform
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Battery));

        /// <summary>
        /// Returns true with tableData set and tableDiffs null when there is no usable previous
        /// data. Returns true with both set when diffs were computed. Returns false on any
        /// mismatch, and both outputs start null so early false returns leave them null.
        /// </summary>
        public static bool GetTableDiffs(string rawBmuData, List<string> lastTableData, out List<string> tableData, out List<string> tableDiffs)
        {
            tableData = null;
            tableDiffs = null;

            if ((rawBmuData == String.Empty) || (lastTableData.Count <= 0))
                return false;

            // The version is read from the unstripped input, before spaces and the 66-character
            // header are removed, so its character offsets refer to the raw text.
            int batman3Version = BmuRawDataProcessing.GetBMUVersion(rawBmuData);
            rawBmuData = BmuRawDataProcessing.GetBatteryAnalyticsRawData(rawBmuData);
            // Any version other than 1, including the -1 returned for an unknown pair, falls to
            // the V2 layout below; V2 slicing reads 996 characters and V1 slicing reads 620.
            if ((batman3Version == 1) && rawBmuData.Length > 992) //if Batman Ver 1 fails check if rawData is too long for Ver 1
                batman3Version = 2;
            PersistentSettings.Batman3Version = batman3Version.ToString();
            _Logger.Info("BmuDataTransform: Using Batman3 version: " + (string)PersistentSettings.Batman3Version);

            List<string> hexTables;
            if (batman3Version == 1)
                hexTables = BmuRawDataProcessing.BreakRawDataIntoDecTables(rawBmuData);
            else
                hexTables = BmuRawDataProcessing.BreakRawDataIntoDecTablesV2(rawBmuData);

            if (hexTables.Count < 1)
                return false;

            List<string> decimalTables;
            if (batman3Version == 1)
                decimalTables = BmuRawDataProcessing.ConvertTablesToDecimal(hexTables);
            else
                decimalTables = BmuRawDataProcessing.ConvertTablesToDecimalV2(hexTables);

            if (decimalTables.Count < 1)
                return false;

            // Table index 6 holds 30 values in both layouts and is cut to four here before
            // comparing, so the previous data passed in must have been reduced the same way.
            tableData = ProcessTable5(decimalTables);
            if (tableData.Count < 1)
                return false;

            // Earlier checks already returned for an empty list, so in practice this returns when
            // the first previous entry is an empty string, leaving tableDiffs null.
            if ((lastTableData.Count <= 0) || (lastTableData[0] == ""))  //if no old tables return here
                return true;

            if (tableData.Count != lastTableData.Count) //if the data size between the current and last don't match then log this and return
                return false;

            tableDiffs = compareTables(tableData, lastTableData); //this will get the newTable's data minus the oldTable data.

            if (tableData.Count < 1)
                return false;

            return true;
        }

        /// <summary>
        /// Splits table index 6 into consecutive triples and replaces it with four values: the
        /// maximum of each column plus the minimum of the third column. The value count must be a
        /// multiple of three or the index runs past the array. Example: "5,2,0,7,1,3" gives (5,2,0)
        /// and (7,1,3) and becomes "7,2,3,0". The same list is modified and returned.
        /// </summary>
        private static List<string> ProcessTable5(List<string> decimalTables) //table convert doesn't handle 3 uint32 
        {
            string[] table5Ints = { "", "", "", "" };

            List<uint> table5Count1 = new List<uint>();
            List<uint> table5Count2 = new List<uint>();
            List<uint> table5UnsupportCount = new List<uint>();

            string[] localTable5Ints = decimalTables[6].Split(',');
            for (int i = 0; i < localTable5Ints.Length; )
            {
                table5Count1.Add(Convert.ToUInt32(localTable5Ints[i++]));
                table5Count2.Add(Convert.ToUInt32(localTable5Ints[i++]));
                table5UnsupportCount.Add(Convert.ToUInt32(localTable5Ints[i++]));
            }

            //let's select the max duration & max counts from the three missing event types
            uint maxDuration = table5Count1.Max();
            uint maxCount = table5Count2.Max();
            uint maxUnsupported = table5UnsupportCount.Max();

            //let's select the minimum wake since we lost two Uint32's
            uint minWake = table5UnsupportCount.Min();

            table5Ints[0] = maxDuration.ToString();
            table5Ints[1] = maxCount.ToString();
            table5Ints[2] = maxUnsupported.ToString();
            table5Ints[3] = minWake.ToString();

            decimalTables[6] = table5Ints[0] + "," + table5Ints[1] + "," + table5Ints[2] + "," + table5Ints[3]; //store the modified data back into the table

            return decimalTables;
        }

        /// <summary>
        /// Subtracts old from new, value by value, pairing tables and positions by index, so each
        /// old table needs at least as many values as the new one. Example: "10,5" minus "4,5"
        /// gives "6,0". When an old value is larger, the uint subtraction wraps in an unchecked
        /// context and throws in a checked one.
        /// </summary>
        private static List<string> compareTables(List<string> newTables, List<string> oldTables)
        {
            List<string> outputTable = new List<string>();

            int i = 0;
            foreach (string tableOne in newTables)
            {
                string[] rawTableOne = new string[tableOne.Length];
                string ConvertADyToUintString = string.Empty;
                string[] rawTableTwo = new string[oldTables[i].Length];
                rawTableOne = tableOne.Split(',');
                rawTableTwo = oldTables[i++].Split(',');
                int j = 0;
                foreach (string numOne in rawTableOne)
                {
                    ConvertADyToUintString += (Convert.ToUInt32(numOne) - Convert.ToUInt32(rawTableTwo[j++])).ToString() + ",";
                }
                outputTable.Add(ConvertADyToUintString.TrimEnd(new char[] { ',' }));
            }
            return outputTable;
        }
    }
}

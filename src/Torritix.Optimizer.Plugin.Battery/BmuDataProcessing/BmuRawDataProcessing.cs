/*
 * Decodes a raw BMU hex dump into eight tables of decimal values. GetBMUVersion reads a minor and
 * major number from fixed positions of the unstripped text. GetBatteryAnalyticsRawData removes
 * spaces, a 66-character header and six of every 64 following characters. The
 * BreakRawDataIntoDecTables methods then cut the result into eight fixed-length hex slices, and
 * the ConvertTablesToDecimal methods turn each slice into comma-separated numbers from a per-table
 * mix of 16-bit and 32-bit fields. The version 1 and version 2 layouts differ in slice lengths and
 * field counts, so callers must use a matching Break and Convert pair, as BmuDataTransform does.
 */
using System;
using System.Collections.Generic;

namespace RalveZa.Plugin.Battery.BmuDataProcessing
{
    public class BmuRawDataProcessing
    {
        #region function to get BMU version
        // function take raw data input and return the BMU version based on table sizes
        public static int GetBMUVersion (string rawData)
        {
            // define BMU version 1.x and 2.x
            Version Ver1x = new Version(1, 1, 0, 0);
            Version Ver2x = new Version(2, 0, 0, 0);

            //grab Major and Minor version  BMU 1.1.0.0 or BMU 2.0.0.0
            short min = Convert.ToInt16(rawData.Substring(9, 2));
            short maj = Convert.ToInt16(rawData.Substring(12, 2));

            //buid a BUM version from raw data
            Version bmuVersion = new Version(
              maj, // major
              min, // minor
              0,   // build (ignored)
              0    // revision (ignored)
            );

            //compare version from raw data to define ones if our current know version1x and version2x
            if (bmuVersion == Ver1x)
            {
                return 1;
            }
            if (bmuVersion == Ver2x)
            {
                return 2;
            }
            else
            {
                return -1;
            }
        }
        #endregion

        /// <summary>
        /// Throws if fewer than 66 characters remain after removing spaces. After the header it
        /// keeps 58 characters, skips the next 6 and repeats, a 64-character cycle. Example: 128
        /// characters after the header yield 116, from positions 0-57 and 64-121. A trailing
        /// partial group is kept as is.
        /// </summary>
        public static string GetBatteryAnalyticsRawData(string rawData) //checks for ADy and removes it
        {
            // Spaces go first, so the 66-character header and the 58/6 cadence count only
            // non-space characters.
            rawData = rawData.Replace(" ", string.Empty);
            string rawDataOnly = rawData.Substring(66, rawData.Length - 66);

            string hexBatAnalyticsData = "";
            int i = 0;
            int j = 0;

            //remove all ADy from the rawDataOnly var.
            while (i < rawDataOnly.Length)
            {
                if (j < 58)
                {
                    hexBatAnalyticsData += rawDataOnly[i];
                    j++;
                }
                else
                {
                    // Together with the i++ below, this advances six positions, and the character
                    // at i itself is never appended.
                    i += 5;
                    j = 0;
                }
                i++;
            }
            return hexBatAnalyticsData;
        }

        /// <summary>
        /// Returns eight consecutive hex slices of 112, 96, 100, 100, 24, 28, 120 and 40
        /// characters, covering the first 620 characters. A shorter input throws
        /// ArgumentOutOfRangeException, and anything past 620 is ignored.
        /// </summary>
        public static List<string> BreakRawDataIntoDecTables(string rawData)
        {
            List<string> rawTableSizes = new List<string>() { 
                rawData.Substring(0, 112),
                rawData.Substring(112, 96),
                rawData.Substring(208, 100),
                rawData.Substring(308, 100),
                rawData.Substring(408, 24),
                rawData.Substring(432, 28),
                rawData.Substring(460, 120),
                rawData.Substring(580, 40),
            };
            return rawTableSizes;
        }

        /// <summary>
        /// Same as the version 1 slicing but with lengths 256, 220, 144, 144, 24, 28, 120 and 60,
        /// so the input needs 996 characters.
        /// </summary>
        public static List<string> BreakRawDataIntoDecTablesV2(string rawData)
        {
            List<string> rawTableSizes = new List<string>() { 
                rawData.Substring(0, 256),
                rawData.Substring(256, 220),
                rawData.Substring(476, 144),
                rawData.Substring(620, 144),
                rawData.Substring(764, 24),
                rawData.Substring(788, 28),
                rawData.Substring(816, 120),
                rawData.Substring(936, 60)
            };
            return rawTableSizes;
        }
        /// <summary>
        /// Each case reads 4-character groups as byte-swapped 16-bit values and 8-character groups
        /// as byte-swapped 32-bit values, then joins the decimals with commas. Indexes above 7
        /// match no case and are dropped. The tables yield 24, 20, 25, 25, 6, 7, 30 and 10 values.
        /// </summary>
        public static List<string> ConvertTablesToDecimal(List<string> tables)
        {
            List<string> decimalList = new List<string>();

            for (int tableNo = 0; tableNo < tables.Count; tableNo++)
            {
                switch (tableNo)
                {
                    case 0:
                        {
                            string convertedSingleTable = string.Empty;
                            // Table 0 holds 20 16-bit values in characters 0-79, then 4 32-bit
                            // values in 80-111.
                            for (int i = 0; i < 80; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            for (int i = 80; i < 112; i += 8)
                            {
                                uint numToString = ConvertStringToUint32(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 1:
                        {
                            string convertedSingleTable = string.Empty;
                            // Table 1 holds 12 16-bit values, then 4 32-bit values in characters
                            // 48-79, then 4 more 16-bit values in 80-95.
                            for (int i = 0; i < 48; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            for (int i = 48; i < 80; i += 8)
                            {
                                uint numToString = ConvertStringToUint32(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            for (int i = 80; i < 96; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 2://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            // 25 values fill the 100-character slice exactly.
                            for (int i = 0; i < 100; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 3://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 100; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 4://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 24; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 5://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 28; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 6://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            // These 30 values are the ones ProcessTable5 later regroups as ten
                            // triples.
                            for (int i = 0; i < 120; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 7://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 40; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }
                }
            }
            return decimalList;
        }

        /// <summary>
        /// Version 2 counterpart, yielding 56, 48, 36, 36, 6, 7, 30 and 15 values. Tables 4 to 6
        /// use the same lengths and field widths as version 1.
        /// </summary>
        public static List<string> ConvertTablesToDecimalV2(List<string> tables)
        {
            List<string> decimalList = new List<string>();

            for (int tableNo = 0; tableNo < tables.Count; tableNo++)
            {
                switch (tableNo)
                {
                    case 0:
                        {
                            string convertedSingleTable = string.Empty;
                            // Table 0 holds 48 16-bit values in characters 0-191, then 8 32-bit
                            // values in 192-255.
                            for (int i = 0; i < 192; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            for (int i = 192; i < 256; i += 8)
                            {
                                uint numToString = ConvertStringToUint32(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 1:
                        {
                            string convertedSingleTable = string.Empty;
                            // Table 1 holds 32 16-bit values, then 7 32-bit values in characters
                            // 128-183, then 9 16-bit values in 184-219.
                            for (int i = 0; i < 128; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            for (int i = 128; i < 184; i += 8)
                            {
                                uint numToString = ConvertStringToUint32(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            for (int i = 184; i < 220; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }

                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 2://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 144; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 3://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 144; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 4://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 24; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 5://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 28; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 6://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            for (int i = 0; i < 120; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }

                    case 7://this is an Int16 table
                        {
                            string convertedSingleTable = string.Empty;
                            // 15 values fill the 60-character slice.
                            for (int i = 0; i < 60; i += 4)
                            {
                                ushort numToString = ConvertStringToUint16(tables[tableNo], i);
                                convertedSingleTable += numToString.ToString() + ",";
                            }
                            convertedSingleTable = convertedSingleTable.TrimEnd(new char[] { ',' });
                            decimalList.Add(convertedSingleTable);
                            break;
                        }
                }
            }
            return decimalList;
        }

        private static int ConvertStringToByte(string numsToConvert, int startingLocationInString) //returns a uint16
        {
            byte[] dataBytes = BitConverter.GetBytes((Int16)Convert.ToByte(numsToConvert.Substring(startingLocationInString, 4), 16));
            Array.Reverse(dataBytes, 0, dataBytes.Length);
            return BitConverter.ToUInt16(dataBytes, 0);
        }

        /// <summary>
        /// Parses 4 hex characters at the offset and swaps the two bytes, so the text is read as
        /// little-endian. Reversing the GetBytes output swaps on any machine, because GetBytes and
        /// ToUInt16 use the same byte order. Example: "3412" parses as 0x3412 and returns 0x1234,
        /// which is 4660. Non-hex text throws FormatException.
        /// </summary>
        private static ushort ConvertStringToUint16(string numsToConvert, int startingLocationInString) //returns a uint16
        {
            byte[] dataBytes = BitConverter.GetBytes((UInt16)Convert.ToUInt16(numsToConvert.Substring(startingLocationInString, 4), 16));
            Array.Reverse(dataBytes, 0, dataBytes.Length);
            return BitConverter.ToUInt16(dataBytes, 0);
        }

        /// <summary>
        /// Same as the 16-bit reader, over 8 characters with all four bytes reversed. Example:
        /// "78563412" returns 0x12345678, which is 305419896.
        /// </summary>
        private static uint ConvertStringToUint32(string numsToConvert, int startingLocationInString)//returns a uint32
        {
            byte[] dataBytes = BitConverter.GetBytes((UInt32)Convert.ToUInt32(numsToConvert.Substring(startingLocationInString, 8), 16));
            Array.Reverse(dataBytes, 0, dataBytes.Length);
            return BitConverter.ToUInt32(dataBytes, 0);
        }
    }
}

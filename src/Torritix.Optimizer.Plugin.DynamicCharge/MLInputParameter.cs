/*
 * Turns the parsed BMU data tables, a list of ulong lists indexed by table position, into the
 * feature values of one CSV row. Each method sums a fixed set of entries from one inner list and
 * writes the total to the given StreamWriter. Most methods write a comma after their value;
 * ProcessDischargeEventsEndBelow60Pct and ProcessTable5Diff do not, so they can close a row. Where
 * a BmuVersion is taken, the string "1" selects a shorter layout with four entries per group, and
 * any other value, null included, selects a longer layout. No method checks list lengths, so a
 * short list raises ArgumentOutOfRangeException to the caller, and the order of the caller's calls
 * fixes the column order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalveZa.Plugin.DynamicCharge
{
    /// <summary>
    /// Provides functionality to create individual ML file inputs parameter.
    /// NOTE: INPUT VALUE SEQUENCE IS IMPORTANT (to Service Team).
    /// </summary>
    public interface IMLInputParameter
    {
        void ProcessTimeInRest(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        void ProcessTimeInFastCharge(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        void ProcessTimeInStdCharge(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        void ProcessTimeInTopOff(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        void ProcessTimeInNVDC(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        void ProcessTrueDcTime(StreamWriter MlFileStream, List<List<ulong>> intTables);

        void ProcessDcEventsGt3Hrs(StreamWriter MlFileStream, List<List<ulong>> intTables);

        void ProcessDischargeEventsEndBelow5Pct(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        void ProcessDischargeEventsEndBelow30Pct(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        void ProcessDischargeEventsEndBelow60Pct(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);
    }

    /// <summary>
    /// MLInputParameter implementation class.
    /// </summary>
    public class MLInputParameter : IMLInputParameter
    {
        /// <summary>
        /// Adds entries 0–4 of table index 2 for version "1" and entries 0–7 otherwise, so the
        /// other layout needs at least 8 entries; for example, entries 1, 0, 2, 0, 3 give 6 under
        /// version "1".
        /// </summary>
        public void ProcessDischargeEventsEndBelow5Pct(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong dischargeEventsEndBelow5pct = 0;

            if (BmuVersion == "1")
            { dischargeEventsEndBelow5pct += intTables[2][0] + intTables[2][1] + intTables[2][2] + intTables[2][3] + intTables[2][4]; }
            else
            { dischargeEventsEndBelow5pct = intTables[2][0] + intTables[2][1] + intTables[2][2] + intTables[2][3] + intTables[2][4] + intTables[2][5] + intTables[2][6] + intTables[2][7]; }

            MlFileStream.Write(dischargeEventsEndBelow5pct + ",");
        }

        /// <summary>
        /// Version "1" takes the two stride-5 series 0, 5, 10, 15 and 6, 11, 16, 21, eight entries
        /// in all. Any other version takes every entry from 0 through 20, split across three loops
        /// with no gaps, so that list must hold at least 21 entries.
        /// </summary>
        public void ProcessDischargeEventsEndBelow30Pct(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong dischargeEventsEndBelow30pct = 0;

            if (BmuVersion == "1")
            {
                for (int i = 0; i < 20; i += 5)
                {
                    dischargeEventsEndBelow30pct += intTables[2][i];    // 0, 5, 10, 15
                }

                for (int i = 6; i < 26; i += 5)
                {
                    dischargeEventsEndBelow30pct += intTables[2][i];     // 6, 11, 16, 21
                }
            }
            else
            {
                for (int i = 0; i < 8; i++)
                {
                    // index 0-7
                    dischargeEventsEndBelow30pct += intTables[2][i];
                }
                for (int i = 8; i < 15; i++)
                {
                    // index 8-14
                    dischargeEventsEndBelow30pct += intTables[2][i];
                }
                for (int i = 15; i < 21; i++)
                {
                    // index 15-20
                    dischargeEventsEndBelow30pct += intTables[2][i];
                }
            }

            MlFileStream.Write(dischargeEventsEndBelow30pct + ",");
        }

        /// <summary>
        /// Version "1" adds entries 0, 1, 2, 6, 7 and 12 of table index 2. Other versions add the
        /// four ranges 0–4, 15–17, 8–11 and 21–23, 15 entries in all, so at least 24 entries are
        /// needed.
        /// </summary>
        public void ProcessDischargeEventsEndBelow60Pct(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong dischargeEventsEndBelow60pct = 0;
            if (BmuVersion == "1")
            {
                dischargeEventsEndBelow60pct = intTables[2][0] + intTables[2][1] + intTables[2][6] + intTables[2][2] + intTables[2][7] + intTables[2][12];
            }
            else
            {
                // conditions combining: start soc < 60
                for (int i = 0; i < 5; i++)
                {
                    // index 0 - 4
                    dischargeEventsEndBelow60pct += intTables[2][i];
                }

                for (int i = 15; i < 18; i++)
                {
                    // index 15 - 17
                    dischargeEventsEndBelow60pct += intTables[2][i];
                }

                for (int i = 8; i < 12; i++)
                {
                    // index 8 - 11
                    dischargeEventsEndBelow60pct += intTables[2][i];
                }

                for (int i = 21; i < 24; i++)
                {
                    // index 21 - 23
                    dischargeEventsEndBelow60pct += intTables[2][i];
                }
            }

            // No trailing comma is written, so this value ends the row unless the caller writes a
            // separator itself.
            MlFileStream.Write(dischargeEventsEndBelow60pct);
        }

        /// <summary>
        /// Not part of IMLInputParameter, so callers need the concrete class. Adds entries 0, 5–6,
        /// 10–12, 15–18 and 20–24 of table index 3, fifteen entries with no BMU version switch, so
        /// the list must hold at least 25 entries.
        /// </summary>
        public void ProcessChargeEvents(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong chargeEvents = 0;

            chargeEvents += intTables[3][0];

            for (int i = 5; i < 7; i++)
            {
                // 5, 6
                chargeEvents += intTables[3][i];
            }

            for (int i = 10; i < 13; i++)
            {
                // 10, 11, 12
                chargeEvents += intTables[3][i];
            }

            for (int i = 15; i < 19; i++)
            {
                // 15 - 18
                chargeEvents += intTables[3][i];
            }

            for (int i = 20; i < 25; i++)
            {
                // 20 - 24
                chargeEvents += intTables[3][i];
            }

            MlFileStream.Write(chargeEvents + ",");
        }

        /// <summary>
        /// Totals every entry of table index 4, so any length works and an empty list writes 0; the
        /// total is also returned to the caller.
        /// </summary>
        public ulong ProcessAcSessions(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong acSessions = 0;

            foreach (var item in intTables[4])
            {
                acSessions += item;
            }

            MlFileStream.Write(acSessions + ",");

            return acSessions;
        }

        /// <summary>
        /// Same as ProcessAcSessions but over table index 5; the total is also returned.
        /// </summary>
        public ulong ProcessDcSessions(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong dcSessions = 0;

            foreach (var item in intTables[5])
            {
                dcSessions += item;
            }

            MlFileStream.Write(dcSessions + ",");

            return dcSessions;
        }

        /// <summary>
        /// The five time methods read disjoint blocks of table index 1. For version "1": fast
        /// charge 0–3, standard 4–7, top-off 8–11, rest 12–15 and NVDC 16–19. Otherwise: fast
        /// charge 0–15, standard 16–23, top-off 24–31, rest 32–39 and NVDC 40–47. This method takes
        /// the rest block.
        /// </summary>
        public void ProcessTimeInRest(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong timeInRest = 0;

            if (BmuVersion == "1")
            {
                timeInRest += intTables[1][12] + intTables[1][13] + intTables[1][14] + intTables[1][15];
            }
            else
            {
                for (int i = 32; i < 40; i++)
                {
                    timeInRest += intTables[1][i];
                }
            }

            MlFileStream.Write(timeInRest + ",");
        }

        /// <summary>
        /// Fast charge block: four entries for version "1", the first sixteen otherwise, which is
        /// twice the width of the other blocks in that layout.
        /// </summary>
        public void ProcessTimeInFastCharge(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong timeInfastcharge = 0;

            if (BmuVersion == "1")
            {
                timeInfastcharge += intTables[1][0] + intTables[1][1] + intTables[1][2] + intTables[1][3];
            }
            else
            {
                for (int i = 0; i < 16; i++)
                {
                    timeInfastcharge += intTables[1][i];
                }
            }

            MlFileStream.Write(timeInfastcharge + ",");
        }

        public void ProcessTimeInStdCharge(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong timeInStdcharge = 0;

            if (BmuVersion == "1")
            {
                timeInStdcharge += intTables[1][4] + intTables[1][5] + intTables[1][6] + intTables[1][7];
            }
            else
            {
                for (int i = 16; i < 24; i++)
                {
                    timeInStdcharge += intTables[1][i];
                }
            }

            MlFileStream.Write(timeInStdcharge + ",");
        }

        public void ProcessTimeInTopOff(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong timeIntopoff = 0;

            if (BmuVersion == "1")
            {
                timeIntopoff += intTables[1][8] + intTables[1][9] + intTables[1][10] + intTables[1][11];
            }
            else
            {
                for (int i = 24; i < 32; i++)
                {
                    timeIntopoff += intTables[1][i];
                }
            }

            MlFileStream.Write(timeIntopoff + ",");
        }

        /// <summary>
        /// NVDC is the highest block, so table index 1 needs at least 48 entries in the other
        /// layout and at least 20 for version "1".
        /// </summary>
        public void ProcessTimeInNVDC(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong timeInNVDC = 0;

            if (BmuVersion == "1")
            {
                timeInNVDC += intTables[1][16] + intTables[1][17] + intTables[1][18] + intTables[1][19];
            }
            else
            {
                for (int i = 40; i < 48; i++)
                {
                    timeInNVDC += intTables[1][i];
                }
            }

            MlFileStream.Write(timeInNVDC + ",");
        }

        /// <summary>
        /// Adds entries 4, 5 and 6 of table index 5, the same list ProcessDcSessions totals, with
        /// no BMU version switch.
        /// </summary>
        public void ProcessDcEventsGt3Hrs(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong dcEventsgt3hrs = intTables[5][4] + intTables[5][5] + intTables[5][6];

            MlFileStream.Write(dcEventsgt3hrs + ",");
        }

        /// <summary>
        /// Unlike the version-aware methods, this ignores BmuVersion and reads exactly entries 0–19
        /// of table index 0, so that list needs at least 20 entries.
        /// </summary>
        public void ProcessTrueDcTime(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong trueDcTime = 0;

            // Only use first 20 indices from Table1
            for (int i = 0; i < 20; i++)
            {
                trueDcTime += intTables[0][i];
            }

            MlFileStream.Write(trueDcTime + ",");
        }

        /// <summary>
        /// Not on the interface. Writes entries 1 and 2 of table index 6. It then parses both
        /// comma-separated strings as floats and writes the change, in percentage points, of the
        /// fourth value divided by the third, from the old data to the new.
        /// </summary>
        public void ProcessTable5Diff(StreamWriter MlFileStream, List<List<ulong>> intTables, string oldTable5Data, string table5Data)
        {
            // Diff content (requirement by Service Team) within 4 hours between variables:
            // percentage of events surpassed 45w = 4th number / 3rd number
            // percentage of events surpassed 65w = 6th number / 5th number

            // 1. Logging the 2nd number and 3rd number of the data collected 4 hours ago.
            MlFileStream.Write(intTables[6][1] + ",");

            // 2. Logging the 2nd number and 3rd numer of the data collected now.
            MlFileStream.Write(intTables[6][2] + ",");

            // 3. Appending Table 5 diff (percentage of events surpassed 65w)
            List<float> oldDataTable5 = new List<float>();
            // Convert.ToSingle uses the current culture and throws FormatException on a field that
            // is not a number. That includes the single empty field produced by splitting an empty
            // string, and nothing here catches it.
            string[] oldD5Array = oldTable5Data.Split(',');
            foreach (var item in oldD5Array)
            {
                oldDataTable5.Add(Convert.ToSingle(item));
            }

            List<float> newDataTable5 = new List<float>();
            string[] newD5Array = table5Data.Split(',');
            foreach (var item in newD5Array)
            {
                newDataTable5.Add(Convert.ToSingle(item));
            }

            float oldPercentageSurpassed65w = 0.0f;
            // A zero third value leaves the ratio at 0 instead of dividing by zero; both strings
            // need at least four fields or indexing throws.
            if (oldDataTable5[2] != 0.0f)
            {
                oldPercentageSurpassed65w = oldDataTable5[3] / oldDataTable5[2];
            }

            float newPercentageSurpassed65w = 0.0f;
            if (newDataTable5[2] != 0.0f)
            {
                newPercentageSurpassed65w = newDataTable5[3] / newDataTable5[2];
            }

            // Worked example: old third and fourth values of 10 and 4 give 0.4, and new values of
            // 10 and 6 give 0.6. (0.6 - 0.4) * 100 then writes about 20, subject to float
            // rounding; a drop gives a negative value.
            float surpassedDiffFrom45w65w = (newPercentageSurpassed65w - oldPercentageSurpassed65w) * 100;
            MlFileStream.Write(surpassedDiffFrom45w65w); // No more comma
        }
    }
}

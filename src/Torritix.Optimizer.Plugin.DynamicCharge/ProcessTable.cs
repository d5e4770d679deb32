using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalveZa.Plugin.DynamicCharge
{
    /// <summary>
    /// Provides process and output information for the table data.
    /// </summary>
    public interface IProcessTable
    {
        /// <summary>
        /// Provides process and output information for Table1.
        /// </summary>
        ulong ProcessTable1(StreamWriter MlFileStream, List<List<ulong>> intTables);

        /// <summary>
        /// Provides process and output function for TrueDcTime.
        /// </summary>
        ulong ProcessTrueDCTime(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        /// <summary>
        /// Provides process and output information for Table2.
        /// </summary>
        ulong ProcessTable2(StreamWriter MlFileStream, List<List<ulong>> intTables);

        /// <summary>
        /// Provides process and output information for Table3A.
        /// </summary>
        void ProcessTable3A(StreamWriter MlFileStream, List<List<ulong>> intTables);

        /// <summary>
        /// Provides process and output information for Table3B.
        /// </summary>
        void ProcessTable3B(StreamWriter MlFileStream, List<List<ulong>> intTables);

        /// <summary>
        /// Provides process and output information for Table4A.
        /// </summary>
        void ProcessTable4A(StreamWriter MlFileStream, List<List<ulong>> intTables);

        /// <summary>
        /// Provides process and output information for Table4B.
        /// </summary>
        void ProcessTable4B(StreamWriter MlFileStream, List<List<ulong>> intTables);
    }

    /// <summary>
    /// ProcessTable implementation class.
    /// </summary>
    public class ProcessTable : IProcessTable
    {
        /// <summary>
        /// Process Table1 contents and store results in in MLFile.csv.
        /// </summary>
        public ulong ProcessTable1(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            // Tables map by position: Table1 is intTables[0], Table2 is [1], Table3A is [2],
            // Table3B is [3], Table4A is [4] and Table4B is [5]. Every method here writes its sum
            // followed by a comma.
            ulong dcTime = 0;

            // An empty list yields 0. By default ulong addition is unchecked, so an overflow wraps
            // instead of throwing.
            foreach (var item in intTables[0])
            {
                dcTime += item;
            }

            MlFileStream.Write(dcTime + ",");

            return dcTime;
        }

        /// <summary>
        /// Process TrueDcTime from Table1 contents and store results in in MLFile.csv.
        /// </summary>
        public ulong ProcessTrueDCTime(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion)
        {
            ulong trueDcTime = 0;
            // The trailing entries of Table1 are left out: the last 4 for version "1" and the last
            // 16 otherwise.
            int size = 0;   // Including values to combine with 'discharge ends at 5% event': In Table 1 only

            // Sum up dc time of Table1, but does not include values to combine with 'discharge ends at 5% event'
            if (BmuVersion == "1")
            {
                // Example: 24 entries with version "1" give a size of 20, so indexes 0-19 are
                // summed.
                size = intTables[0].Count - 4;
            }
            else
            {
                size = intTables[0].Count - 16;
            }

            // When Count is at or below the trimmed amount, size is zero or negative, the loop
            // never runs and 0 is written.
            for (int i = 0; i < size; i++)
            {
                trueDcTime += intTables[0][i];
            }

            MlFileStream.Write(trueDcTime + ",");

            return trueDcTime;
        }

        /// <summary>
        /// Process Table2 contents and store results in in MLFile.csv.
        /// </summary>
        public ulong ProcessTable2(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong acTime = 0;

            foreach (var item in intTables[1])
            {
                acTime += item;
            }

            MlFileStream.Write(acTime + ",");

            return acTime;
        }

        /// <summary>
        /// Process Table3A contents and store results in in MLFile.csv.
        /// </summary>
        public void ProcessTable3A(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            // Unlike Table1 and Table2, the Table3A to Table4B totals are only written, not
            // returned.
            ulong battTime = 0;

            foreach (var item in intTables[2])
            {
                battTime += item;
            }

            MlFileStream.Write(battTime + ",");
        }

        /// <summary>
        /// Process Table3B contents and store results in in MLFile.csv.
        /// </summary>
        public void ProcessTable3B(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong dischargeEvents = 0;

            foreach (var item in intTables[3])
            {
                dischargeEvents += item;
            }

            MlFileStream.Write(dischargeEvents + ",");
        }

        /// <summary>
        /// Process Table4A contents and store results in in MLFile.csv.
        /// </summary>
        public void ProcessTable4A(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong chargeSessions = 0;

            foreach (var item in intTables[4])
            {
                chargeSessions += item;
            }

            MlFileStream.Write(chargeSessions + ",");
        }

        /// <summary>
        /// Process Table4B contents and store results in in MLFile.csv.
        /// </summary>
        public void ProcessTable4B(StreamWriter MlFileStream, List<List<ulong>> intTables)
        {
            ulong dcSessions = 0;

            foreach (var item in intTables[5])
            {
                dcSessions += item;
            }

            MlFileStream.Write(dcSessions + ",");
        }
    }
}

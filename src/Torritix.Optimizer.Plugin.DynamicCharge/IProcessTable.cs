/*
 * Declares a contract whose members each take a StreamWriter and a list of ulong rows. Three of
 * them return a ulong and four return nothing. The interface itself does not fix any order in
 * which the methods must be called.
 */
using System.Collections.Generic;
using System.IO;


namespace RalveZa.Plugin.DynamicCharge
{
    public interface IProcessTable
    {
        ulong ProcessTable1(StreamWriter MlFileStream, List<List<ulong>> intTables); 
        /// <summary>
        /// Takes the same inputs as ProcessTable1, plus a BmuVersion string.
        /// </summary>
        ulong ProcessTrueDCTime(StreamWriter MlFileStream, List<List<ulong>> intTables, string BmuVersion);

        ulong ProcessTable2(StreamWriter MlFileStream, List<List<ulong>> intTables); 

        void ProcessTable3A(StreamWriter MlFileStream, List<List<ulong>> intTables); 
        void ProcessTable3B(StreamWriter MlFileStream, List<List<ulong>> intTables); 

        void ProcessTable4A(StreamWriter MlFileStream, List<List<ulong>> intTables); 
        void ProcessTable4B(StreamWriter MlFileStream, List<List<ulong>> intTables); 
    }
}

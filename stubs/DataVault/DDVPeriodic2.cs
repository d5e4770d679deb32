// Stands in for the DataVault COM object behind IDDVPeriodic2: a cursor over the collector's periodic records, read from
// its file when the cursor is handed out. A record is a line "TYPE FILETIME VALUE…" (TYPE a PERIODIC_RECORD_TYPE name,
// the values in the order of the Get…Data reader of that type); a graphics record holds one group of seven values per GPU.
// Moving past the last record, reading a record of another type or a GPU the record lacks fail as the COM server does.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Torritix.DataVault.CollectorAPI
{
    internal sealed class DDVPeriodic2 : IDDVPeriodic2
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private readonly string[][] _Records;
        private int _Index = -1;

        internal DDVPeriodic2(string path)
        {
            _Records = (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                .Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length >= 2)
                .ToArray();
        }

        public void GetFirstRecord(out PERIODIC_RECORD_TYPE type, out long time)
        {
            _Index = -1;
            GetNextRecord(out type, out time);
        }

        public void GetNextRecord(out PERIODIC_RECORD_TYPE type, out long time)
        {
            if (_Index + 1 >= _Records.Length)
            {
                throw new COMException("No more records", E_FAIL);
            }

            _Index++;
            type = (PERIODIC_RECORD_TYPE)Enum.Parse(typeof(PERIODIC_RECORD_TYPE), _Records[_Index][0]);
            time = long.Parse(_Records[_Index][1], CultureInfo.InvariantCulture);
        }

        public void GetCpuData(out int socketIndex, out int logicalProcessorIndex, out int tjMax, out int temperature, out int utilization, out int frequency)
        {
            string[] v = Values(PERIODIC_RECORD_TYPE.PERIODIC_RECORD_CPU_DATA, 0, 6);
            socketIndex = int.Parse(v[0]);
            logicalProcessorIndex = int.Parse(v[1]);
            tjMax = int.Parse(v[2]);
            temperature = int.Parse(v[3]);
            utilization = int.Parse(v[4]);
            frequency = int.Parse(v[5]);
        }

        public void GetThermTemperature(out int sensorIndex, out int sensorReading)
        {
            string[] v = Values(PERIODIC_RECORD_TYPE.PERIODIC_RECORD_THERMISTOR_TEMPERATURE, 0, 2);
            sensorIndex = int.Parse(v[0]);
            sensorReading = int.Parse(v[1]);
        }

        public void GetIntelPerfData(uint index, out float activeRatio, out float turboRatio)
        {
            string[] v = Values(PERIODIC_RECORD_TYPE.PERIODIC_RECORD_INTEL_PERF_DATA, (int)index * 2, 2);
            activeRatio = float.Parse(v[0], CultureInfo.InvariantCulture);
            turboRatio = float.Parse(v[1], CultureInfo.InvariantCulture);
        }

        public void GetDiskData(out int diskIndex, out ulong freeBytes, out ulong totalBytes, out int readUsage, out int writeUsage, out int utilization)
        {
            string[] v = Values(PERIODIC_RECORD_TYPE.PERIODIC_RECORD_DISK_DATA, 0, 6);
            diskIndex = int.Parse(v[0]);
            freeBytes = ulong.Parse(v[1]);
            totalBytes = ulong.Parse(v[2]);
            readUsage = int.Parse(v[3]);
            writeUsage = int.Parse(v[4]);
            utilization = int.Parse(v[5]);
        }

        public void GetDiskTemperature(out int diskIndex, out int temperature)
        {
            string[] v = Values(PERIODIC_RECORD_TYPE.PERIODIC_RECORD_DISK_TEMPERATURE, 0, 2);
            diskIndex = int.Parse(v[0]);
            temperature = int.Parse(v[1]);
        }

        public void GetMemoryData(out ulong pageReads, out ulong availableMB, out ulong totalMB)
        {
            string[] v = Values(PERIODIC_RECORD_TYPE.PERIODIC_RECORD_MEMORY_DATA, 0, 3);
            pageReads = ulong.Parse(v[0]);
            availableMB = ulong.Parse(v[1]);
            totalMB = ulong.Parse(v[2]);
        }

        public void GetGraphicsPerfData(uint index, out uint graphicsIndex, out uint engineUtilization, out uint memoryUtilization, out uint memoryMB, out string processorName, out uint fanSpeedRPM, out uint temperature)
        {
            string[] v = Values(PERIODIC_RECORD_TYPE.PERIODIC_RECORD_GRAPHICS_PERF_DATA, (int)index * 7, 7);
            graphicsIndex = uint.Parse(v[0]);
            engineUtilization = uint.Parse(v[1]);
            memoryUtilization = uint.Parse(v[2]);
            memoryMB = uint.Parse(v[3]);
            processorName = v[4];
            fanSpeedRPM = uint.Parse(v[5]);
            temperature = uint.Parse(v[6]);
        }

        private string[] Values(PERIODIC_RECORD_TYPE type, int offset, int count)
        {
            if (_Index < 0 || _Index >= _Records.Length || _Records[_Index][0] != type.ToString() || _Records[_Index].Length < 2 + offset + count)
            {
                throw new COMException($"The record holds no {type} data", E_FAIL);
            }

            return _Records[_Index].Skip(2 + offset).Take(count).ToArray();
        }
    }
}

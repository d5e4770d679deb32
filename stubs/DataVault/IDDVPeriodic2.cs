// Stands in for the DataVault COM interface IDDVPeriodic2: walks the collector's periodic records, oldest first, and
// reads the data of the current one.
namespace Torritix.DataVault.CollectorAPI
{
    public interface IDDVPeriodic2
    {
        void GetFirstRecord(out PERIODIC_RECORD_TYPE type, out long time);

        void GetNextRecord(out PERIODIC_RECORD_TYPE type, out long time);

        void GetCpuData(out int socketIndex, out int logicalProcessorIndex, out int tjMax, out int temperature, out int utilization, out int frequency);

        void GetThermTemperature(out int sensorIndex, out int sensorReading);

        void GetIntelPerfData(uint index, out float activeRatio, out float turboRatio);

        void GetDiskData(out int diskIndex, out ulong freeBytes, out ulong totalBytes, out int readUsage, out int writeUsage, out int utilization);

        void GetDiskTemperature(out int diskIndex, out int temperature);

        void GetMemoryData(out ulong pageReads, out ulong availableMB, out ulong totalMB);

        void GetGraphicsPerfData(uint index, out uint graphicsIndex, out uint engineUtilization, out uint memoryUtilization, out uint memoryMB, out string processorName, out uint fanSpeedRPM, out uint temperature);
    }
}

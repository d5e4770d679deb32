// Stands in for the DataVault COM type library's PERIODIC_RECORD_TYPE: the kinds of periodic record the collector keeps.
namespace Torritix.DataVault.CollectorAPI
{
    public enum PERIODIC_RECORD_TYPE
    {
        PERIODIC_RECORD_CPU_DATA,
        PERIODIC_RECORD_THERMISTOR_TEMPERATURE,
        PERIODIC_RECORD_INTEL_PERF_DATA,
        PERIODIC_RECORD_DISK_DATA,
        PERIODIC_RECORD_DISK_TEMPERATURE,
        PERIODIC_RECORD_MEMORY_DATA,
        PERIODIC_RECORD_GRAPHICS_PERF_DATA
    }
}

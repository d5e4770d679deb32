/*
 * Names the five BIOS settings that BiosAttributeManager reads and writes.
 */
namespace RalveZa.Plugin.BiosAttributes.DataModel
{
    enum BiosAttributeName
    {
        CpuCore = 0,
        HyperThreading = 1,
        NUMA = 2,
        TurboBoost = 3,
        CameraVisionSensing = 4,
    }
}

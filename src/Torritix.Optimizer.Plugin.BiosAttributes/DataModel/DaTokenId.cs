/*
 * Identifiers for the BIOS token calls. Names starting with CpuCore_ are found by prefix, and
 * their suffix becomes a core-count value.
 */
namespace RalveZa.Plugin.BiosAttributes.DataModel
{
    enum DaTokenId
    {
        EnableHyperThreading = 0xD1,
        DisableHyperThreading = 0xD2,

        EnableNuma = 0x1C5,
        DisableNuma = 0x1C4,

        EnableTurboBoost = 0x1EB,
        DisableTurboBoost = 0x1EA,

        CpuCore_CoresAll = 0x26E,
        CpuCore_1 = 0x233,
        CpuCore_2 = 0x232,
        CpuCore_4 = 0x231,
        CpuCore_6 = 0x26F,
        CpuCore_8 = 0x270,
        CpuCore_10 = 0x271,
        CpuCore_12 = 0x272,
        CpuCore_14 = 0x321,
        CpuCore_16 = 0x322,
        CpuCore = 0x3BE
    }
}

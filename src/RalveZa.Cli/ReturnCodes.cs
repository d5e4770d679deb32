/*
 * Result codes with explicit numbers starting at zero for success, so each name keeps a fixed
 * integer value.
 */
namespace RalveZa.Cli
{
    internal enum ReturnCodes
    {
        Success = 0,
        Failure = 1,
        RebootRequired = 2,
        FailedToConfigureReadOnlySetting = 3,
        FailedToConfigureLicensedSetting = 4,
        DoServiceNotInstalled = 5,
        DoServiceIsDisabled = 6,
        DoServiceIsNotRunning = 7,
        AnotherInstanceOfCliIsActive = 8,
        InstanceOfGuiIsActive = 9,
        AdminRequired = 10
    }
}

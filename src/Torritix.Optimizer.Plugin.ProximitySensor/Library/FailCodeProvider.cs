/*
 * Maps an error-type string to a FailCode, ignoring letter case. Four service-state errors split
 * into an IUAS or ICSS variant depending on the current sensor service, and anything unrecognized
 * becomes ProximitySensorOperationFailed.
 */
using RalveZa.Contract;

namespace RalveZa.Plugin.ProximitySensor.Library
{
    public static class FailCodeProvider
    {
        public static FailCode Map(string pErrorType)
        {
            // Null is replaced so that ToLower cannot throw; because no case label is empty, a
            // null input ends in the default branch.
            pErrorType = pErrorType ?? "";
            switch (pErrorType.ToLower())
            {
                // For example, "ServiceVersionIncompatible" lowercases to this label and yields
                // the IUAS code when Instance.Service equals AVS, otherwise the ICSS code; the
                // next three cases follow the same rule.
                case "serviceversionincompatible": return ProximitySensor.Instance.Service == ProximitySensor.AVS ? FailCode.ProximitySensorIUASVersionIncompatible : FailCode.ProximitySensorICSSVersionIncompatible;
                case "servicestopped": return ProximitySensor.Instance.Service == ProximitySensor.AVS ? FailCode.ProximitySensorIUASStopped : FailCode.ProximitySensorICSSStopped;
                case "serviceunavailable": return ProximitySensor.Instance.Service == ProximitySensor.AVS ? FailCode.ProximitySensorIUASUnavailable : FailCode.ProximitySensorICSSUnavailable;
                case "servicerecoveryinprogress": return ProximitySensor.Instance.Service == ProximitySensor.AVS ? FailCode.ProximitySensorIUASRecoveryInProgress : FailCode.ProximitySensorICSSRecoveryInProgress;
                case "enableerror": return FailCode.ProximitySensorEnableError;
                case "disableerror": return FailCode.ProximitySensorDisableError;
                case "getoptionserror": return FailCode.ProximitySensorGetOptionsError;
                case "setoptionerror": return FailCode.ProximitySensorSetOptionsError;
                default: return FailCode.ProximitySensorOperationFailed;
            };
        }
    }
}

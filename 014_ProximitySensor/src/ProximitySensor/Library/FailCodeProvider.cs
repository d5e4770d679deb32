using RalveZa.Contract;

namespace RalveZa.Plugin.ProximitySensor.Library
{
    public static class FailCodeProvider
    {
        public static FailCode Map(string pErrorType)
        {
            pErrorType = pErrorType ?? "";
            switch (pErrorType.ToLower())
            {
                case "serviceversionincompatible": return ProximitySensor.Instance.Service == ProximitySensor.AVS ? FailCode.SensorServiceVersionMisMatch : FailCode.ServiceVersionMismatch;
                case "servicestopped": return ProximitySensor.Instance.Service == ProximitySensor.AVS ? FailCode.SensorServiceStopped : FailCode.ServiceStopped;
                case "serviceunavailable": return ProximitySensor.Instance.Service == ProximitySensor.AVS ? FailCode.SensorServiceUnAvailable : FailCode.ServiceUnavailable;
                case "servicerecoveryinprogress": return ProximitySensor.Instance.Service == ProximitySensor.AVS ? FailCode.SensorServiceRecoveryInProgress : FailCode.ServiceRecoveryInProgress;
                case "enableerror": return FailCode.SensorEnableError;
                case "disableerror": return FailCode.SensorDisableError;
                case "getoptionserror": return FailCode.SensorGetOptionsError;
                case "setoptionerror": return FailCode.SensorSetOptionsError;
                default: return FailCode.PluginInternalError;
            };
        }
    }
}

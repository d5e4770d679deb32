/*
 * Fetches the global options for lock-on-leave, wake-on-approach or app-suspend-lock from a
 * ClientBackendLinkManager by blocking on its asynchronous call. When that call faults or is
 * canceled it returns null instead of throwing.
 */
using HumanPresenceServiceClient;
using System.Threading.Tasks;

namespace RalveZa.Plugin.ProximitySensor.Library.IUASLibrary
{
    public class FeatureEvents : IFeatureEvents
    {
        // Returns the feature setting option for the given feature type
        public FeatureSetting GetOptions(ClientBackendLinkManager clientCallBack, FeatureType featureType)
        {
            Task<FeatureSetting> task;
            if (featureType == FeatureType.LockOnLeave)
            {
                task = clientCallBack.GetOptionsByFeature(FeatureType.LockOnLeave, SettingsAccessType.Global);
                // Waiting on an empty continuation lets the task finish without Wait rethrowing
                // its fault, so the outcome can be read from Status. The later Wait and Result run
                // only on success.
                task.ContinueWith(t => { }).Wait();
                if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                {
                    return null;
                }
                task.Wait();
                return task.Result;
            }
            else if (featureType == FeatureType.WakeOnApproach)
            {
                task = clientCallBack.GetOptionsByFeature(FeatureType.WakeOnApproach, SettingsAccessType.Global);
                task.ContinueWith(t => { }).Wait();
                if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                {
                    return null;
                }
                task.Wait();
                return task.Result;
            }
            // Every feature type other than the two above reads the
            // ApplicationCustomizationAppSuspendLock options.
            task = clientCallBack.GetOptionsByFeature(FeatureType.ApplicationCustomizationAppSuspendLock, SettingsAccessType.Global);
            task.ContinueWith(t => { }).Wait();
            if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
            {
                return null;
            }
            task.Wait();
            return task.Result;
        }
    }
}

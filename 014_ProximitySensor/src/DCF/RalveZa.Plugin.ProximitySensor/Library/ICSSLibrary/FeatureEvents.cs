using ContextSensingClient;
using System.Threading.Tasks;

namespace RalveZa.Plugin.ProximitySensor.Library.ICSSLibrary
{
    public class FeatureEvents : IFeatureEvents
    {
        public FeatureSetting GetOptions(ClientBackendLinkManager clientCallBack, FeatureType featureType)
        {
            Task<FeatureSetting> readOptionTask;

            if (FeatureType.HumanPresence == featureType)
            {
                readOptionTask = clientCallBack.GetOptionsByFeature(FeatureType.HumanPresence, SettingsAccessType.PersistedOnly);
                if (readOptionTask.Status == TaskStatus.Faulted || readOptionTask.Status == TaskStatus.Canceled)
                {
                    return null;
                }

                readOptionTask.Wait();
                return readOptionTask.Result;
            }

            else if (FeatureType.LiveMotion == featureType)
            {
                readOptionTask = clientCallBack.GetOptionsByFeature(FeatureType.LiveMotion, SettingsAccessType.PersistedOnly);
                if (readOptionTask.Status == TaskStatus.Faulted || readOptionTask.Status == TaskStatus.Canceled)
                {
                    return null;
                }

                readOptionTask.Wait();
                return readOptionTask.Result;
            }

            else if (FeatureType.Identity == featureType)
            {
                readOptionTask = clientCallBack.GetOptionsByFeature(FeatureType.Identity, SettingsAccessType.PersistedOnly);
                if (readOptionTask.Status == TaskStatus.Faulted || readOptionTask.Status == TaskStatus.Canceled)
                {
                    return null;
                }

                readOptionTask.Wait();
                return readOptionTask.Result;
            }

            else if (FeatureType.WalkAway == featureType)
            {
                readOptionTask = clientCallBack.GetOptionsByFeature(FeatureType.WalkAway, SettingsAccessType.PersistedOnly);
                if (readOptionTask.Status == TaskStatus.Faulted || readOptionTask.Status == TaskStatus.Canceled)
                {
                    return null;
                }

                readOptionTask.Wait();
                return readOptionTask.Result;
            }

            else
            {
                readOptionTask = clientCallBack.GetOptionsByFeature(featureType, SettingsAccessType.PersistedOnly);
                if (readOptionTask.Status == TaskStatus.Faulted || readOptionTask.Status == TaskStatus.Canceled)
                {
                    return null;
                }

                readOptionTask.Wait();
                return readOptionTask.Result;
            }
        }
    }
}

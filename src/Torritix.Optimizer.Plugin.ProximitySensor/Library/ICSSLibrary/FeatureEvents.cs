/*
 * Reads a feature's persisted settings synchronously through
 * ClientBackendLinkManager.GetOptionsByFeature. It blocks the caller until the read ends and
 * returns null, not an exception, when the read faults or is canceled. Every branch asks for
 * SettingsAccessType.PersistedOnly for the feature type it was given.
 */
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
                // Waiting on an empty continuation blocks until the read ends in any state,
                // without rethrowing the task's exception the way Wait on the task itself would.
                readOptionTask.ContinueWith(t => { }).Wait();
                // A faulted or canceled read yields null, so callers must check for null rather
                // than catch an exception.
                if (readOptionTask.Status == TaskStatus.Faulted || readOptionTask.Status == TaskStatus.Canceled)
                {
                    return null;
                }

                // This is reached only after RanToCompletion, so this Wait returns at once and
                // Result does not throw.
                readOptionTask.Wait();
                return readOptionTask.Result;
            }

            else if (FeatureType.LiveMotion == featureType)
            {
                readOptionTask = clientCallBack.GetOptionsByFeature(FeatureType.LiveMotion, SettingsAccessType.PersistedOnly);
                readOptionTask.ContinueWith(t => { }).Wait();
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
                readOptionTask.ContinueWith(t => { }).Wait();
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
                readOptionTask.ContinueWith(t => { }).Wait();
                if (readOptionTask.Status == TaskStatus.Faulted || readOptionTask.Status == TaskStatus.Canceled)
                {
                    return null;
                }

                readOptionTask.Wait();
                return readOptionTask.Result;
            }

            else
            {
                // Feature types not matched above take this path, which passes featureType through
                // unchanged with the same wait and null handling as the named cases.
                readOptionTask = clientCallBack.GetOptionsByFeature(featureType, SettingsAccessType.PersistedOnly);
                readOptionTask.ContinueWith(t => { }).Wait();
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

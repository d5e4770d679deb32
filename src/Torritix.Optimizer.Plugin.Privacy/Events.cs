/*
 * Ids for the discoverability scheduler event and the toast button actions, whose names travel as
 * action strings.
 */
namespace RalveZa.Plugin.Privacy
{
    enum SchedulerEvent
    {
        DiscoverabilityToast = 800,
    }

    // ToastTemplate actions
    enum PrivacyToastAction
    {
        /// <summary>
        /// Toast buttons carry these member names as action strings, and Privacy.OnUserAction
        /// parses them back with Enum.TryParse.
        /// </summary>
        PrivacyDiscoverabilityFindOutMore = 0,
        PrivacyDiscoverabilityRemindMeLater = 1,
        PrivacySafeScreenDiscoverabilityFindOutMore = 2,
    }
}

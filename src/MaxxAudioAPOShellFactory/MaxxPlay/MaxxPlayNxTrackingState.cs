/*
 * Tracking states with the same names and values as MaxxAudioPro.NxTrackingState.
 */
namespace MaxxPlay
{
	public enum NxTrackingState
	{
		eNxSearching = 0,
		eNxTracking,
		eNxHeadTrackerNotRunning
	};
}

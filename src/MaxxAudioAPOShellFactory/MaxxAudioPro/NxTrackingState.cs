/*
 * Head tracking states: searching is zero, tracking is one, tracker not running is two.
 */
namespace MaxxAudioPro
{
	public enum NxTrackingState
	{
		eNxSearching = 0,
		eNxTracking,
		eNxHeadTrackerNotRunning
	};
}

/*
 * Tracking modes start at one: camera tracking is one and IMU tracking is two.
 */
namespace MaxxAudioPro
{
	public enum TrackingModes
	{
		eTrackCamera = 1,
		eTrackIMU = 2
	};
}

/*
 * Tracking reset states: no action is zero, then tracking off, then user reset.
 */
namespace MaxxAudioPro
{
	public enum NxDRAStates
	{
		eNxNoAction = 0,
		eCameraTrackingIsOff,
		eResetByUser
	};
}

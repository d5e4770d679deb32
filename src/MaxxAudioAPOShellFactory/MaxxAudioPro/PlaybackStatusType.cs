/*
 * Player status values numbered like PlaybackCommand: stopped zero, paused one, started two.
 */
namespace MaxxAudioPro
{
	public enum PlaybackStatusType
	{
		PlayerStopped = 0,
		PlayerPaused,
		PlayerStarted
	};
}

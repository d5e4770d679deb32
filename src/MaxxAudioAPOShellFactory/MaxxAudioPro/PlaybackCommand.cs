/*
 * Playback commands: stop is zero, pause is one and start is two.
 */
namespace MaxxAudioPro
{
	public enum PlaybackCommand
	{
		StopPlaying = 0,
		PausePlaying,
		StartPlaying
	}
}

/*
 * Recorder status numbered zero (stopped), one (started) and two (disconnected).
 */
namespace MaxxAudioPro
{
	public enum RecorderStatusType
	{
		RecorderStopped = 0,
		RecorderStarted,
		RecorderDisconnected,
	};
}

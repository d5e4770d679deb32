/*
 * Recorder commands: stop is zero, then audio recording (one) or video recording (two).
 */
namespace MaxxAudioPro
{
	public enum RecorderCommand
	{
		StopRecording = 0,
		StarAudioRecording,
		StartVideoRecording
	}
}

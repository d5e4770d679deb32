/*
 * Identifies the UI panel, numbered zero through four: home, audio, voice, recording and NX.
 */
namespace MaxxAudioPro
{
	public enum ActivePanel
	{
		ActivePanel_Home = 0,
		ActivePanel_Audio,
		ActivePanel_Voice,
		ActivePanel_Recording,
		ActivePanel_WavesNX
	};
}

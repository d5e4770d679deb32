/*
 * Audio disable states, where zero means the user interface is enabled.
 */
namespace MaxxAudioPro
{
	public enum AudioDisableStates
	{
		AudioEnableUserInterface = 0,
		AudioEnhancementsAreDisabled,
		AudioPlaybackDeviceDisabled,
		AudioPlaybackDeviceWithoutWaves
	};
}

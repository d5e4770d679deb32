/*
 * Stereo, 5.1 or 7.1 channel layouts, numbered zero through two.
 */
namespace MaxxAudioPro
{
	public enum NXAudioChannelsType
	{
		AudioChannel_Stereo = 0,
		AudioChannel_Surround51,
		AudioChannel_Surround71,
	};
}

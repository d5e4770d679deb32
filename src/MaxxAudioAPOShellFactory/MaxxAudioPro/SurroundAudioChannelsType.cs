/*
 * Channel layouts: stereo is zero, generic surround one, 5.1 two and 7.1 three.
 */
namespace MaxxAudioPro
{
	public enum SurroundAudioChannelsType
	{
		SurroundAudioChannel_Stereo = 0,
		SurroundAudioChannel_Surround,
		SurroundAudioChannel_Surround51,
		SurroundAudioChannel_Surround71,
	};
}

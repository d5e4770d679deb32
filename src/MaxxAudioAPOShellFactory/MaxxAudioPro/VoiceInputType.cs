/*
 * Voice input sources numbered zero to three: internal, external, headset and line-in.
 */
namespace MaxxAudioPro
{
	public enum VoiceInputType
	{
		InternalMicrophone = 0,
		ExternalMicrophone,
		HeadsetMicrophone,
		LineInMicrophone,
	};
}

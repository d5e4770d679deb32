/*
 * Jack sense states start at one, so zero matches no member.
 */
namespace MaxxAudioPro
{
	public enum NxJackSenseStates
	{
		eNone = 1,
		eRemoved,
		eInserted
	};
}

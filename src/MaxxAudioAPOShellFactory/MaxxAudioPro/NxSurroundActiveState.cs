/*
 * Surround activity states: none is zero, off is one and on is two.
 */
namespace MaxxAudioPro
{
	public enum NxSurroundActiveState
	{
		eNxSurroundNone = 0,
		eNxSurroundOff,
		eNxSurroundOn
	}
}

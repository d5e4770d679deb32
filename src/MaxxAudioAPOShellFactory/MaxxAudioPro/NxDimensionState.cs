/*
 * NX dimension states from none (zero) through enabled without a camera (four).
 */
namespace MaxxAudioPro
{
	public enum NxDimensionState
	{
		eNxNone = 0,
		eNxDisabled,
		eNxNoCamera,
		eNxEnabled,
		eNxEnabledNoCamera,
	};
}

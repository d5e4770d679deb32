/*
 * Device indicator colors numbered zero to three: red, green, yellow and grey.
 */
namespace MaxxAudioPro
{
	public enum NxDeviceState
	{
		eRed = 0,
		eGreen,
		eYellow,
		eGrey
	};
}

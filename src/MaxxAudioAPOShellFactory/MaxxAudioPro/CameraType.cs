/*
 * Selects the back camera (zero) or the front camera (one) by explicit value.
 */
namespace MaxxAudioPro
{
	public enum CameraType
	{
		BackCamera = 0,
		FrontCamera = 1,
	}
}

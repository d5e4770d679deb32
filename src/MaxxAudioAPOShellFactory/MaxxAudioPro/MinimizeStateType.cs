/*
 * Marks whether the application window is normal (zero) or minimized (one).
 */
namespace MaxxAudioPro
{
	public enum MinimizeStateType
	{
		AppNormal = 0,
		AppMinimized
	};
}

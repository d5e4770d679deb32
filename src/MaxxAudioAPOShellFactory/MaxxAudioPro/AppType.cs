/*
 * Distinguishes the main GUI (zero) from the jack GUI (one).
 */
namespace MaxxAudioPro
{
	public enum AppType
	{
		MainGUI = 0,
		JackGUI
	};
}

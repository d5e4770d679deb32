/*
 * Visibility state: hidden is zero and visible is one.
 */
namespace MaxxAudioPro
{
	public enum VisibleStateType
	{
		VisibleStateHide = 0,
		VisibleStateVisible
	}
}

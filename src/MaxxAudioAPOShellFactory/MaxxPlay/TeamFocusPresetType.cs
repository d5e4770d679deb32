/*
 * Team focus levels: light is zero, intermediate one and extreme two.
 */
namespace MaxxPlay
{
	public enum TeamFocusPresetType
	{
		Light = 0,
		Intermediate,
		Extreme
	}
}

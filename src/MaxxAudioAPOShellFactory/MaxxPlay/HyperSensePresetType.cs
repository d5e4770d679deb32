/*
 * HyperSense presets: general is zero, footsteps one and gunshots two.
 */
namespace MaxxPlay
{
	public enum HyperSensePresetType
	{
		General = 0,
		Footsteps,
		Gunshots
	}
}

/*
 * MaxxPlay NX presets: game is zero, movie one and music two.
 */
namespace MaxxPlay
{
	public enum NXPresetType
	{
		Game = 0,
		Movie,
		Music
	}
}

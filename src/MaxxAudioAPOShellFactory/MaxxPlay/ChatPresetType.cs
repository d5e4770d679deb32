/*
 * Chat presets numbered from zero (default) through three (enhanced).
 */
namespace MaxxPlay
{
	public enum ChatPresetType
	{
		Default = 0,
		Clean,
		Controlled,
		Enhanced
	}
}

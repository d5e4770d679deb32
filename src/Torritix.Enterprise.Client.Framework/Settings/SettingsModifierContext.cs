/*
 * Bundles the aggregated settings with one persistent item so they travel together as a single
 * immutable argument.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
	internal sealed class SettingsModifierContext
	{
		public IAggregatedSettings Settings { get; }

		public PersistentSettingsItem Item { get; }

		public SettingsModifierContext(IAggregatedSettings settings, PersistentSettingsItem item)
		{
			Settings = settings;
			Item = item;
		}
	}
}

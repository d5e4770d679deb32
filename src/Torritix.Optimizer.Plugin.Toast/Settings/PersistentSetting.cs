/*
 * Declares one persisted boolean setting, GlobalNotification, read and written through the Config
 * base with true passed to Get.
 */
using Torritix.Obviria.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework.Plugin.Toast.Settings
{
   [ExcludeFromCodeCoverage]
   internal sealed class PersistentSetting : Config<PersistentSetting>
   {
      public static ConfigValue<bool> GlobalNotification { get => Get(true); set => Set(value); }
   }
}

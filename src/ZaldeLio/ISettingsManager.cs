/*
 * Hands out IKillerSettings, with bCached true by default, and can clear the cached settings.
 */
namespace ZaldeLio
{
   public interface ISettingsManager
   {
      IKillerSettings GetKillerSettings(bool bCached = true);
      void ClearCachedSettings();
   }
}

/*
 * Caches one settings object. It is created on first request, and ClearCachedSettings drops it so
 * the next request builds a new one.
 */
namespace ZaldeLio
{
    using MibeNo;

    class SettingsManager : ISettingsManager
    {
        //--------------------------------------------------------------------------------
        private IKillerSettings     _IKillerSettings = null;
        //--------------------------------------------------------------------------------
        public IKillerSettings GetKillerSettings(bool bCached = true)
        {
            // bCached matters only when the object is created. Later calls return the same
            // instance whatever value they pass, until the cache is cleared.
            if (_IKillerSettings == null)
            {
                _IKillerSettings = new KillerSettings(bCached);
            }

            return _IKillerSettings;
        }
        //--------------------------------------------------------------------------------
        public void ClearCachedSettings()
        {
            _IKillerSettings = null;
        }
        //--------------------------------------------------------------------------------
    }
}

/*
 * Shares one product name, held statically, across all callers.
 */
namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    public static class UpdateManagerHelper
    {
        public static string UpgradingProductName
        {
            get;
            set;
        }
    }
}

using System.Resources;

namespace Torritix.Client.Framework.UpdateManager.Plugin.Properties
{
    /// <summary>
    /// Strings of Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager _ResourceManager =
            new ResourceManager("Torritix.Client.Framework.UpdateManager.Plugin.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// The restart prompt; {0} is the product name.
        /// </summary>
        internal static string RebootPromptMessage => _ResourceManager.GetString("RebootPromptMessage");
    }
}

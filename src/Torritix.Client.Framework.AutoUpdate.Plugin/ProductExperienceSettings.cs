using System;
using System.IO;
using Torritix.Client.Framework.AutoUpdate.Interfaces;

namespace Torritix.Client.Framework.AutoUpdate.Plugin
{
    /// <summary>
    /// The folders auto-update works in until the registering product sets its own.
    /// </summary>
    public class ProductExperienceSettings : IProductExperienceSettings
    {
        private static readonly string _Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "AutoUpdate");

        public bool AllowInteractiveInstalls { get; set; }

        public string UpdateManagerLoggingRootDirectory { get; } = Path.Combine(_Root, "Logs");

        public string DependencyExtractionDirectory { get; set; } = Path.Combine(_Root, "AUDependencies");

        public string InstallerDownloadsDirectory { get; set; } = Path.Combine(_Root, "InstallerDownloads");

        public string ManifestDownloadsDirectory { get; set; } = Path.Combine(_Root, "ManifestDownloads");
    }
}

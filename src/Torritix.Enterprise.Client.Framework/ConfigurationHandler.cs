using System;
using System.IO;
using LorveVan;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Transform;
using Torritix.Obviria.Logger;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// Keeps the <typeparamref name="TConfig" /> values loaded from the contract's file in the current AppConfig
    /// (<c>Current\&lt;contract name&gt;.xml</c>) and reloads them when that file changes.
    /// </summary>
    public sealed class ConfigurationHandler<TConfig> : IConfigurationHandler where TConfig : Config<TConfig>
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ConfigurationHandler<TConfig>));

        private string _ConfigPath;
        private FileSystemWatcher _Watcher;

        public void OnCreate(string contractName)
        {
            _ConfigPath = ApplicationData.GetConfigPathName(contractName);
            Load();

            _Watcher = new FileSystemWatcher(Path.GetDirectoryName(_ConfigPath), Path.GetFileName(_ConfigPath));
            _Watcher.Changed += (sender, e) => Load();
            _Watcher.Created += (sender, e) => Load();
            _Watcher.EnableRaisingEvents = true;
        }

        public void OnDispose()
        {
            _Watcher?.Dispose();
            _Watcher = null;
        }

        private void Load()
        {
            if (!File.Exists(_ConfigPath))
            {
                return;
            }

            try
            {
                ConfigManager.ResetAll(typeof(TConfig), true);
                using (Stream stream = File.Open(_ConfigPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    ConfigManager.Import(typeof(TConfig), new XmlImporter(stream, false), true);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"Failed to load {_ConfigPath}", ex);
            }
        }
    }
}

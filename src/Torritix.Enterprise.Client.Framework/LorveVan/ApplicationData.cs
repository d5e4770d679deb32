using System;
using System.IO;
using System.Reflection;

namespace LorveVan
{
  /// <summary>
  /// All paths are computed on every access and sit under the machine-wide CommonApplicationData
  /// folder, so they are shared by every user of the machine.
  /// </summary>
  public static class ApplicationData
  {
    /// <summary>
    /// Gets the root path for the current environment.
    /// </summary>
    public static string EnvironmentFolder => Path.Combine(LocalFolder, "Production");

    /// <summary>
    /// Gets the path to the application data folder.
    /// </summary>
    public static string LocalFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "RalveZa");

    /// <summary>
    /// Returns the folder path for the installation.
    /// </summary>
    public static string InstallFolder
    {
      get
      {
        // CodeBase is a file URI, so UriBuilder is used to pull out the path part, which is still
        // escaped.
        UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
        // Unescaping turns sequences such as %20 back into spaces so the result is a usable
        // file-system path.
        string path = Uri.UnescapeDataString(uri.Path);
        return Path.Combine(Path.GetDirectoryName(path));
      }
    }

    /// <summary>
    /// Gets the version of the currently running assembly.
    /// </summary>
    public static Version Version => Assembly.GetEntryAssembly()?.GetName().Version ?? Assembly.GetExecutingAssembly().GetName().Version;

    /// <summary>
    /// Returns the path to the config file for <paramref name="configName"/>.
    /// </summary>
    /// <param name="configName"></param>
    /// <returns></returns>
    public static string GetConfigPathName(string configName) => Path.Combine(EnvironmentFolder, "AppConfig", "Current", configName + ".xml");

    /// <summary>
    /// Returns the path for the specified local name.
    /// </summary>
    /// <param name="name">Name of the file or folder.</param>
    /// <returns></returns>
    public static string GetLocalPathName(string name) => Path.Combine(LocalFolder, name);
  }
}

using System;
using System.Xml.Serialization;

namespace LorveVan
{
  /// <summary>
  /// Describes the AppConfig in use: where it came from and which files it was merged from.
  /// </summary>
  [Serializable]
  [XmlRoot("Metadata")]
  public class Metadata
  {
    public string Checksum { get; set; }

    public string Timestamp { get; set; }

    public string VersionConfig { get; set; }

    public string DefaultConfig { get; set; }

    public string LobConfig { get; set; }

    public string PlatformConfig { get; set; }

    public string ConfigVersion { get; set; }
  }
}

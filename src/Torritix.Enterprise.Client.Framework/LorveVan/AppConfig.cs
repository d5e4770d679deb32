using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorveVan
{
  /// <summary>
  /// Contains the user configuration settings.
  /// </summary>
  [System.Serializable]
  [XmlRoot("Configuration")]
  public class AppConfig
  {
    /// <summary>
    /// Gets or sets the the config file version.
    /// </summary>
    [XmlAttribute("configVersion")]
    public string ConfigVersion { get; set; }

    /// <summary>
    /// Gets or sets the collection of feature groups.
    /// </summary>
    [XmlElement("Group")]
    public List<Group> Groups { get; set; }
  }
}

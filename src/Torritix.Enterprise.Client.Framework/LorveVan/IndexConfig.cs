using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorveVan
{
  /// <summary>
  /// The index manifest lists the modules contained in an individual configuration/update package.
  /// </summary>
  [Serializable]
  [XmlRoot("Manifest")]
  public class IndexConfig
  {
    /// <summary>
    /// Gets or sets the relative location to find module resources.
    /// </summary>
    [XmlAttribute("baseLocation")]
    public string BaseLocation { get; set; }

    /// <summary>
    /// Gets or sets the date in which this index item was created.
    /// </summary>
    [XmlAttribute("dateTime")]
    public DateTime CreationTime { get; set; }

    /// <summary>
    /// Gets or sets the index identifier - e.g. RalveZa... 
    /// </summary>
    [XmlAttribute("identifier")]
    public string Identifier { get; set; }

    /// <summary>
    /// Gets or sets the index manifest version (format it as "#.#.#.#")
    /// </summary>
    [XmlAttribute("version")]
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets the list of config maps that are part of this manifest.
    /// </summary>
    [XmlElement("ConfigMap")]
    public List<ConfigMap> ConfigMaps { get; set; }
  }
}

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorveVan
{
  /// <summary>
  /// A feature group of the AppConfig: a name and its properties.
  /// </summary>
  [Serializable]
  public class Group
  {
    public Group()
    {
    }

    public Group(string name, List<Property> properties)
    {
      Name = name;
      Properties = properties;
    }

    [XmlAttribute("Name")]
    public string Name { get; set; }

    [XmlElement("Property")]
    public List<Property> Properties { get; set; }
  }
}

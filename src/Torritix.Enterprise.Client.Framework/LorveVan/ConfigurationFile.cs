using System;
using System.IO;
using System.Xml.Serialization;

namespace LorveVan
{
  /// <summary>
  /// Reads and writes the XML files of the AppConfig.
  /// </summary>
  public static class ConfigurationFile
  {
    public static bool ReadFromFile<T>(out T obj, string filePath)
    {
      obj = default(T);
      if (!File.Exists(filePath))
      {
        return false;
      }

      try
      {
        using (var stream = File.OpenRead(filePath))
        {
          obj = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
        return true;
      }
      catch (InvalidOperationException)
      {
        return false;
      }
    }

    public static bool WriteToFile(object obj, string filePath)
    {
      using (var stream = File.Create(filePath))
      {
        new XmlSerializer(obj.GetType()).Serialize(stream, obj);
      }
      return true;
    }
  }
}

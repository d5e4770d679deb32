using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;


namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     JSON text of data-contract objects.
    /// </summary>
    public static class Json
    {

        public static string Serialize<T>(T value)
        {

            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, value);

                return Encoding.UTF8.GetString(stream.ToArray());
            }

        }

        public static T Deserialize<T>(string json)
        {

            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }

        }

    }

}

// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Serialize.Linq.Serializers
{
    /// <summary>
    ///     Reads nodes from JSON text (data contract JSON, nodes told apart by their "__type" hint).
    /// </summary>
    public class JsonSerializer
    {
        public T Deserialize<T>(string text)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}

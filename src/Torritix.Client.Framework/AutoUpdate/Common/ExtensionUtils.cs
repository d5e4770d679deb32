using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Torritix.Client.Framework.AutoUpdate.Common
{
    public static class ExtensionUtils
    {
        /// <summary>
        /// Reads an object that auto-update stored with the binary formatter.
        /// </summary>
        public static T FromByteArray<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}

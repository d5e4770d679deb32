/*
 * Produces a deep copy by writing an object to memory with DataContractSerializer and reading it
 * back.
 */
using System.Runtime.Serialization;
using System;
using Torritix.Obviria.Logger;
using System.IO;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    internal sealed class ObjectCopy
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ObjectCopy));

        /// <summary>
        /// Copy object using data contract serializer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T DeepCopy<T>(T source)
        {
            // The type must report IsSerializable, for example by carrying [Serializable]. If it
            // does not, the result is default(T), the same as for a null source or a serializer
            // failure, so callers cannot tell these cases apart.
            if (!typeof(T).IsSerializable)
            {
                _Logger.Error("DeepCopy: The type must be serializable " + typeof(T).Name);
                return default(T);
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                Stream stream = new MemoryStream();
                using (stream)
                {
                    serializer.WriteObject(stream, source);
                    // Rewinding is needed because WriteObject leaves the position at the end of
                    // the stream, where ReadObject would find nothing to read.
                    stream.Seek(0, SeekOrigin.Begin);
                    return (T)serializer.ReadObject(stream);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("DeepCopy: Failed to copy " + typeof(T).Name + " object", e);
                return default(T);
            }
        }
    }
}

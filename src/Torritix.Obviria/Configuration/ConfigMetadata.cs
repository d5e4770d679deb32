using Torritix.Obviria.FrameworkCore.Serialization;


namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     What is known about a configuration item besides its value; stored beside it through the serializer hooks.
    /// </summary>
    public abstract class ConfigMetadata : ISelfSerializable
    {

        public abstract void Serialize(ISelfSerializer objWriter);

        public abstract void Deserialize(ISelfDeserializer objReader);

    }

}

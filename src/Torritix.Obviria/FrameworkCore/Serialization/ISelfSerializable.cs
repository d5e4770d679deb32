namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     An object that writes and reads its own state through an <see cref="ISelfSerializer" /> / <see cref="ISelfDeserializer" />.
    /// </summary>
    public interface ISelfSerializable
    {

        void Serialize(ISelfSerializer objWriter);

        void Deserialize(ISelfDeserializer objReader);

    }

}

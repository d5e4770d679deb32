namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     Entry writers and readers for collections of simple values.
    /// </summary>
    public static class Entry
    {

        public static void Write(ISelfSerializer objWriter, string name, string value)
        {

            objWriter.Write(name, value);

        }

        public static string ReadString(ISelfDeserializer objReader, string name)
        {

            return objReader.ReadString(name);

        }

    }

}

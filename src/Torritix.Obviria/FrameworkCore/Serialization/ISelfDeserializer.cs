using System;
using System.Collections.Generic;


namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     Reads the named entries an <see cref="ISelfSerializer" /> of the same kind wrote.
    /// </summary>
    public interface ISelfDeserializer
    {

        string ReadString(string name);

        bool ReadBoolean(string name);

        /// <summary>
        ///     Reads a collection into the one <paramref name="create" /> makes; null when none was written.
        /// </summary>
        ICollection<T> ReadCollection<T>(string name, Func<ICollection<T>> create, Func<ISelfDeserializer, string, T> readEntry);

    }

}

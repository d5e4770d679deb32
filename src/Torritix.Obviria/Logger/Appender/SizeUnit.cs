namespace Torritix.Obviria.Logger.Appender
{
    /// <summary>
    ///     A size in bytes.
    /// </summary>
    public struct SizeUnit
    {

        public long Bytes { get; }

        SizeUnit(long bytes)
        {

            Bytes = bytes;

        }

        public static explicit operator SizeUnit(long bytes) => new SizeUnit(bytes);

    }

}

using System.Runtime.InteropServices;

namespace Torritix.Obviria.FrameworkCore.Unmanaged
{
    /// <summary>
    /// A null-terminated Unicode string on the global heap
    /// </summary>
    public sealed class HGlobalString : HGlobalBuffer
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="HGlobalString"/> class
        /// </summary>
        /// <param name="value">The string to copy</param>
        public HGlobalString(string value)
            : base(Marshal.StringToHGlobalUni(value))
        {
        }
    }
}

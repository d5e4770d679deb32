using System;

namespace Torritix.Obviria.FrameworkCore.Unmanaged
{
    /// <summary>
    /// A block of unmanaged memory, passed to native code as its address
    /// </summary>
    public abstract class UnmanagedBuffer : IDisposable
    {
        /// <summary>
        /// The address of the block, <see cref="IntPtr.Zero"/> when there is none
        /// </summary>
        protected IntPtr _Pointer;

        /// <summary>
        /// Initialize a new instance of the <see cref="UnmanagedBuffer"/> class
        /// </summary>
        /// <param name="pointer">The address of the block</param>
        protected UnmanagedBuffer(IntPtr pointer)
        {
            _Pointer = pointer;
        }

        /// <summary>
        /// Gets the address of the block
        /// </summary>
        /// <param name="buffer">The buffer</param>
        public static implicit operator IntPtr(UnmanagedBuffer buffer)
        {
            return buffer._Pointer;
        }

        /// <summary>
        /// Releases the block
        /// </summary>
        public abstract void Dispose();
    }
}

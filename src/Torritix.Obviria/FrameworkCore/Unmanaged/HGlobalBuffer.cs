using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.FrameworkCore.Unmanaged
{
    /// <summary>
    /// A block of memory of the global heap
    /// </summary>
    public class HGlobalBuffer : UnmanagedBuffer
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="HGlobalBuffer"/> class with a block of the given size
        /// </summary>
        /// <param name="size">The size in bytes; 0 gives no block</param>
        public HGlobalBuffer(int size)
            : base(size == 0 ? IntPtr.Zero : Marshal.AllocHGlobal(size))
        {
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="HGlobalBuffer"/> class with a copy of the bytes
        /// </summary>
        /// <param name="bytes">The bytes to copy</param>
        public HGlobalBuffer(byte[] bytes)
            : this(bytes.Length)
        {
            if (bytes.Length > 0)
            {
                Marshal.Copy(bytes, 0, _Pointer, bytes.Length);
            }
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="HGlobalBuffer"/> class with a block already allocated on the global heap
        /// </summary>
        /// <param name="pointer">The address of the block</param>
        protected HGlobalBuffer(IntPtr pointer)
            : base(pointer)
        {
        }

        /// <summary>
        /// Frees the block
        /// </summary>
        public override void Dispose()
        {
            if (_Pointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_Pointer);
                _Pointer = IntPtr.Zero;
            }
        }
    }
}

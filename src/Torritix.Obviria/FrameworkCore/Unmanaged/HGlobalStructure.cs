using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.FrameworkCore.Unmanaged
{
    /// <summary>
    /// A structure marshalled to the global heap
    /// </summary>
    /// <typeparam name="T">The structure type</typeparam>
    public sealed class HGlobalStructure<T> : HGlobalBuffer
        where T : struct
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="HGlobalStructure{T}"/> class
        /// </summary>
        /// <param name="value">The structure to copy</param>
        public HGlobalStructure(ref T value)
            : base(Marshal.SizeOf(typeof(T)))
        {
            Marshal.StructureToPtr(value, _Pointer, false);
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="HGlobalStructure{T}"/> class, setting the size field of the structure first
        /// </summary>
        /// <param name="cbField">The field that holds the size of the structure</param>
        /// <param name="value">The structure to copy; its size field is set</param>
        public HGlobalStructure(Expression<Func<T, uint>> cbField, ref T value)
            : base(Marshal.SizeOf(typeof(T)))
        {
            object boxed = value;
            ((FieldInfo)((MemberExpression)cbField.Body).Member).SetValue(boxed, (uint)Marshal.SizeOf(typeof(T)));
            value = (T)boxed;
            Marshal.StructureToPtr(value, _Pointer, false);
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="HGlobalStructure{T}"/> class, setting the size field of the structure first
        /// </summary>
        /// <param name="cbField">The field that holds the size of the structure</param>
        /// <param name="value">The structure to copy</param>
        public HGlobalStructure(Expression<Func<T, uint>> cbField, T value)
            : this(cbField, ref value)
        {
        }

        /// <summary>
        /// Reads the structure back from the global heap
        /// </summary>
        /// <returns>The structure as the block holds it now</returns>
        public T AsStructure()
        {
            return (T)Marshal.PtrToStructure(_Pointer, typeof(T));
        }

        /// <summary>
        /// Writes the structure over the block
        /// </summary>
        /// <param name="value">The structure to copy</param>
        public void Update(ref T value)
        {
            Marshal.StructureToPtr(value, _Pointer, true);
        }

        /// <summary>
        /// Frees what the structure holds, then the block
        /// </summary>
        public override void Dispose()
        {
            if (_Pointer != IntPtr.Zero)
            {
                Marshal.DestroyStructure(_Pointer, typeof(T));
            }

            base.Dispose();
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    /// <summary>
    /// Marshals string[] (VT_BSTR) and int[] (VT_I4) as one-dimensional SAFEARRAYs through oleaut32, as
    /// UnmanagedType.SafeArray does on Windows; Mono 6.8 does not marshal SAFEARRAYs of BSTRs
    /// (MarshalDirectiveException), so DynamicLearningWrapper's SAFEARRAY parameters go through this marshaler.
    /// </summary>
    internal sealed class SafeArrayMarshaler : ICustomMarshaler
    {
        private const ushort VT_I4 = 3;

        private const ushort VT_BSTR = 8;

        [StructLayout(LayoutKind.Sequential)]
        private struct SafeArrayBound
        {
            public uint Elements;

            public int LowerBound;
        }

        [DllImport("oleaut32.dll")]
        private static extern IntPtr SafeArrayCreate(ushort vt, uint dims, ref SafeArrayBound bound);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayPutElement(IntPtr array, ref int index, IntPtr value);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayGetLBound(IntPtr array, uint dim, out int bound);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayGetUBound(IntPtr array, uint dim, out int bound);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayPtrOfIndex(IntPtr array, ref int index, out IntPtr element);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayDestroy(IntPtr array);

        private static readonly SafeArrayMarshaler _Instance = new SafeArrayMarshaler();

        public static ICustomMarshaler GetInstance(string cookie)
        {
            return _Instance;
        }

        public IntPtr MarshalManagedToNative(object managed)
        {
            if (managed == null)
            {
                return IntPtr.Zero;
            }

            var array = (Array)managed;
            var bound = new SafeArrayBound { Elements = (uint)array.Length };
            IntPtr safeArray = SafeArrayCreate(managed is string[] ? VT_BSTR : VT_I4, 1, ref bound);

            for (int i = 0; i < array.Length; i++)
            {
                if (managed is string[] strings)
                {
                    IntPtr bstr = Marshal.StringToBSTR(strings[i]);
                    SafeArrayPutElement(safeArray, ref i, bstr);
                    Marshal.FreeBSTR(bstr);
                }
                else
                {
                    IntPtr value = Marshal.AllocHGlobal(sizeof(int));
                    Marshal.WriteInt32(value, ((int[])managed)[i]);
                    SafeArrayPutElement(safeArray, ref i, value);
                    Marshal.FreeHGlobal(value);
                }
            }

            return safeArray;
        }

        public object MarshalNativeToManaged(IntPtr native)
        {
            if (native == IntPtr.Zero ||
                SafeArrayGetLBound(native, 1, out int lower) != 0 ||
                SafeArrayGetUBound(native, 1, out int upper) != 0)
            {
                return null;
            }

            var strings = new string[upper - lower + 1];
            for (int i = lower; i <= upper; i++)
            {
                SafeArrayPtrOfIndex(native, ref i, out IntPtr element);
                strings[i - lower] = Marshal.PtrToStringBSTR(Marshal.ReadIntPtr(element));
            }

            return strings;
        }

        public void CleanUpNativeData(IntPtr native)
        {
            if (native != IntPtr.Zero)
            {
                SafeArrayDestroy(native);
            }
        }

        public void CleanUpManagedData(object managed)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }
    }
}

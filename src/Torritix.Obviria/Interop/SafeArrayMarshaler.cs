using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Marshals string[] (cookie BSTR), int[] (I4), bool[] (BOOL, 2-byte VARIANT_BOOLs) and long[] (I8) as one-dimensional
    /// SAFEARRAYs through oleaut32, as UnmanagedType.SafeArray with that SafeArraySubType does on Windows; Mono 6.8 does
    /// not marshal SAFEARRAYs (MarshalDirectiveException), so the SAFEARRAY parameters of the AppPerformance plugin's
    /// DynamicLearningWrapper and of MibeNo's COM interfaces go through this marshaler.
    /// </summary>
    public sealed class SafeArrayMarshaler : ICustomMarshaler
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SafeArrayBound
        {
            public uint Elements;

            public int LowerBound;
        }

        [DllImport("oleaut32.dll")]
        private static extern IntPtr SafeArrayCreate(ushort vt, uint dims, ref SafeArrayBound bound);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayGetLBound(IntPtr array, uint dim, out int bound);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayGetUBound(IntPtr array, uint dim, out int bound);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayPtrOfIndex(IntPtr array, ref int index, out IntPtr element);

        [DllImport("oleaut32.dll")]
        private static extern int SafeArrayDestroy(IntPtr array);

        private static readonly Dictionary<VarEnum, Type> _ElementTypes = new Dictionary<VarEnum, Type>
        {
            { VarEnum.VT_BSTR, typeof(string) },
            { VarEnum.VT_I4, typeof(int) },
            { VarEnum.VT_BOOL, typeof(bool) },
            { VarEnum.VT_I8, typeof(long) },
        };

        private readonly VarEnum _ElementType;

        private SafeArrayMarshaler(string cookie)
        {
            _ElementType = (VarEnum)Enum.Parse(typeof(VarEnum), "VT_" + cookie);
        }

        public static ICustomMarshaler GetInstance(string cookie)
        {
            return new SafeArrayMarshaler(cookie);
        }

        public IntPtr MarshalManagedToNative(object managed)
        {
            if (managed == null)
            {
                return IntPtr.Zero;
            }

            var array = (Array)managed;
            var bound = new SafeArrayBound { Elements = (uint)array.Length };
            IntPtr safeArray = SafeArrayCreate((ushort)_ElementType, 1, ref bound);

            for (int i = 0; i < array.Length; i++)
            {
                SafeArrayPtrOfIndex(safeArray, ref i, out IntPtr element);
                switch (_ElementType)
                {
                    case VarEnum.VT_BSTR:
                        Marshal.WriteIntPtr(element, Marshal.StringToBSTR((string)array.GetValue(i)));
                        break;
                    case VarEnum.VT_I4:
                        Marshal.WriteInt32(element, (int)array.GetValue(i));
                        break;
                    case VarEnum.VT_BOOL:
                        Marshal.WriteInt16(element, (bool)array.GetValue(i) ? (short)-1 : (short)0);
                        break;
                    default:
                        Marshal.WriteInt64(element, (long)array.GetValue(i));
                        break;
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

            Array array = Array.CreateInstance(_ElementTypes[_ElementType], upper - lower + 1);
            for (int i = lower; i <= upper; i++)
            {
                SafeArrayPtrOfIndex(native, ref i, out IntPtr element);
                switch (_ElementType)
                {
                    case VarEnum.VT_BSTR:
                        array.SetValue(Marshal.PtrToStringBSTR(Marshal.ReadIntPtr(element)), i - lower);
                        break;
                    case VarEnum.VT_I4:
                        array.SetValue(Marshal.ReadInt32(element), i - lower);
                        break;
                    case VarEnum.VT_BOOL:
                        array.SetValue(Marshal.ReadInt16(element) != 0, i - lower);
                        break;
                    default:
                        array.SetValue(Marshal.ReadInt64(element), i - lower);
                        break;
                }
            }

            return array;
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

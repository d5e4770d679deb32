using System;
using System.Runtime.InteropServices;

namespace RalveZa.Plugin.Analytics
{
    /// <summary>
    /// Marshals ProcessInfo[] in and out as a C array of ProcessInfo structs (BSTR name, double value), as an [In, Out]
    /// array of structs is marshaled on Windows; Mono 6.8 refuses the BSTR field in such an array (MarshalDirectiveException,
    /// marshaling conversion 3), so PerfCounterWrapperNativeMethods' arrays go through this marshaler. A handle of the
    /// managed array is kept just before the native one: the results are copied back into that array.
    /// </summary>
    internal sealed class ProcessInfoMarshaler : ICustomMarshaler
    {
        private static readonly int _Size = Marshal.SizeOf(typeof(ProcessInfo));

        private static readonly int _ValueOffset = (int)Marshal.OffsetOf(typeof(ProcessInfo), nameof(ProcessInfo.value));

        private static readonly ProcessInfoMarshaler _Instance = new ProcessInfoMarshaler();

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

            var infos = (ProcessInfo[])managed;
            IntPtr native = Marshal.AllocHGlobal(IntPtr.Size + infos.Length * _Size) + IntPtr.Size;
            Marshal.WriteIntPtr(native - IntPtr.Size, GCHandle.ToIntPtr(GCHandle.Alloc(infos)));
            for (int i = 0; i < infos.Length; i++)
            {
                Marshal.WriteIntPtr(native, i * _Size, infos[i].processName == null ? IntPtr.Zero : Marshal.StringToBSTR(infos[i].processName));
                Marshal.WriteInt64(native, i * _Size + _ValueOffset, BitConverter.DoubleToInt64Bits(infos[i].value));
            }

            return native;
        }

        public object MarshalNativeToManaged(IntPtr native)
        {
            var infos = (ProcessInfo[])ManagedArray(native).Target;
            for (int i = 0; i < infos.Length; i++)
            {
                IntPtr name = Marshal.ReadIntPtr(native, i * _Size);
                infos[i] = new ProcessInfo(name == IntPtr.Zero ? null : Marshal.PtrToStringBSTR(name), BitConverter.Int64BitsToDouble(Marshal.ReadInt64(native, i * _Size + _ValueOffset)));
            }

            return infos;
        }

        public void CleanUpNativeData(IntPtr native)
        {
            if (native == IntPtr.Zero)
            {
                return;
            }

            GCHandle managed = ManagedArray(native);
            for (int i = 0; i < ((ProcessInfo[])managed.Target).Length; i++)
            {
                Marshal.FreeBSTR(Marshal.ReadIntPtr(native, i * _Size));
            }

            managed.Free();
            Marshal.FreeHGlobal(native - IntPtr.Size);
        }

        public void CleanUpManagedData(object managed)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }

        private static GCHandle ManagedArray(IntPtr native)
        {
            return GCHandle.FromIntPtr(Marshal.ReadIntPtr(native - IntPtr.Size));
        }
    }
}

using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MaxxAudioAPOShellFactory.Communication.Unmanaged
{
    /// <summary>
    /// The Waves MaxxAudio API DLL, which speaks RPC to the Waves service.
    /// </summary>
    public static class WavesFXAPI
    {
        private const string _DllName = "WavesFXAPI.dll";

        [StructLayout(LayoutKind.Sequential)]
        public struct CallBackData
        {
            [MarshalAs(UnmanagedType.IUnknown)]
            public object data;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ParameterChangedCallback(uint nParameter, double dValue, IntPtr pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PresetChangedCallback(int nOutputMode, int nSoundMode, IntPtr pUserData);

        [DllImport(_DllName, CharSet = CharSet.Unicode)]
        public static extern bool WavesFX_Initialize(string strConnection, int nFlags, string strPath);

        [DllImport(_DllName)]
        public static extern bool WavesFX_Uninitialize();

        [DllImport(_DllName)]
        public static extern bool WavesFX_RegisterChangeNotification(ParameterChangedCallback fnToCall, IntPtr pUserData);

        [DllImport(_DllName)]
        public static extern bool WavesFX_Preset_RegisterChangeNotification(PresetChangedCallback fnToCall, IntPtr pUserData);

        [DllImport(_DllName)]
        public static extern bool WavesFX_IsConnectionActive();

        [DllImport(_DllName)]
        public static extern bool WavesFX_Preset_GetActive(ref int nOutputMode, ref int nSoundMode);

        [DllImport(_DllName)]
        public static extern bool WavesFX_GetRuntimeData_Value(uint nParameter, ref int nValue);

        [DllImport(_DllName, CharSet = CharSet.Unicode)]
        public static extern bool WavesFX_GetRuntimeData_String(uint nParameter, StringBuilder buffer, uint nBufferSize);

        [DllImport(_DllName, CharSet = CharSet.Unicode)]
        public static extern bool WavesFX_Preset_GetName(StringBuilder buffer, uint nBufferSize, int nOutputMode, int nSoundMode, int nType);

        [DllImport(_DllName, CharSet = CharSet.Unicode)]
        public static extern bool WavesFX_Preset_GetOutputName(StringBuilder buffer, uint nBufferSize, uint nOutputMode);

        [DllImport(_DllName)]
        public static extern bool WavesFX_Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount);

        [DllImport(_DllName)]
        public static extern bool WavesFX_GetParameter(uint nParameter, out double pdValue);

        [DllImport(_DllName)]
        public static extern bool WavesFX_SetParameter(uint nParameter, double dValue);

        [DllImport(_DllName)]
        public static extern bool WavesFX_VendorSpecific(uint nVendor, uint nCommand, IntPtr pData, uint nDataSize);

        [DllImport(_DllName)]
        public static extern bool WavesFX_SetChunk(uint nParameter, IntPtr pBuffer, ulong nSize);

        [DllImport(_DllName)]
        public static extern bool WavesFX_GetChunk(uint nParameter, IntPtr pBuffer, ref ulong nSize);

        [DllImport(_DllName)]
        public static extern bool WavesFX_Preset_SetTypeEx(int nOutputMode, int nSoundMode, uint nTypesEnable, uint nTypesDisable);

        [DllImport(_DllName)]
        public static extern bool WavesFX_Preset_GetType(int nOutputMode, int nSoundMode, ref uint nType);
    }
}

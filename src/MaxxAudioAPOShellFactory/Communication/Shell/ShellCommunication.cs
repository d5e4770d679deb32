using MaxxAudioAPOShellFactory.Communication.Unmanaged;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MaxxAudioAPOShellFactory.Communication.Shell
{
    /// <summary>
    /// Communication with the Waves service through the WavesFX API DLL.
    /// </summary>
    public class ShellCommunication : ICommunication
    {
        private readonly ShellType _ShellType;
        private WavesFXAPI.ParameterChangedCallback _ParameterCallback;
        private WavesFXAPI.PresetChangedCallback _PresetCallback;
        private IntPtr _ParameterUserData = IntPtr.Zero;
        private IntPtr _PresetUserData = IntPtr.Zero;

        public ShellCommunication(ShellType shellType)
        {
            _ShellType = shellType;
        }

        public bool WavesFX_Initialize(string strConnection, int nFlags, string strPath)
        {
            return WavesFXAPI.WavesFX_Initialize(strConnection, nFlags, strPath);
        }

        public bool WavesFX_Uninitialize()
        {
            bool result = WavesFXAPI.WavesFX_Uninitialize();
            FreeUserData(ref _ParameterUserData);
            FreeUserData(ref _PresetUserData);
            _ParameterCallback = null;
            _PresetCallback = null;

            return result;
        }

        public bool WavesFX_RegisterChangeNotification(Action<uint, double, IntPtr> fnToCall, object userData)
        {
            FreeUserData(ref _ParameterUserData);
            _ParameterUserData = ToUserData(userData);
            _ParameterCallback = new WavesFXAPI.ParameterChangedCallback(fnToCall);

            return WavesFXAPI.WavesFX_RegisterChangeNotification(_ParameterCallback, _ParameterUserData);
        }

        public bool WavesFX_Preset_RegisterChangeNotification(Action<int, int, IntPtr> fnToCall, object userData)
        {
            FreeUserData(ref _PresetUserData);
            _PresetUserData = ToUserData(userData);
            _PresetCallback = new WavesFXAPI.PresetChangedCallback(fnToCall);

            return WavesFXAPI.WavesFX_Preset_RegisterChangeNotification(_PresetCallback, _PresetUserData);
        }

        public bool WavesFX_IsConnectionActive()
        {
            return WavesFXAPI.WavesFX_IsConnectionActive();
        }

        public bool WavesFX_Preset_GetActive(ref int nOutputMode, ref int nSoundMode)
        {
            return WavesFXAPI.WavesFX_Preset_GetActive(ref nOutputMode, ref nSoundMode);
        }

        public bool WavesFX_GetRuntimeData_Value(uint nParameter, ref int nValue)
        {
            return WavesFXAPI.WavesFX_GetRuntimeData_Value(nParameter, ref nValue);
        }

        public bool WavesFX_GetRuntimeData_Value(uint nParameter, StringBuilder buffer, uint nBufferSize)
        {
            return WavesFXAPI.WavesFX_GetRuntimeData_String(nParameter, buffer, nBufferSize);
        }

        public bool WavesFX_Preset_GetName(StringBuilder buffer, uint nBufferSize, int nOutputMode, int nSoundMode, int nType)
        {
            return WavesFXAPI.WavesFX_Preset_GetName(buffer, nBufferSize, nOutputMode, nSoundMode, nType);
        }

        public bool WavesFX_Preset_GetOutputName(StringBuilder buffer, uint nBufferSize, uint nOutputMode)
        {
            return WavesFXAPI.WavesFX_Preset_GetOutputName(buffer, nBufferSize, nOutputMode);
        }

        public bool WavesFX_Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount)
        {
            return WavesFXAPI.WavesFX_Preset_GetCount(ref nOutputModeCount, ref nSoundModeCount);
        }

        public bool WavesFX_GetParameter(uint nParameter, out double pdValue)
        {
            return WavesFXAPI.WavesFX_GetParameter(nParameter, out pdValue);
        }

        public bool WavesFX_SetParameter(uint nParameter, double dValue)
        {
            return WavesFXAPI.WavesFX_SetParameter(nParameter, dValue);
        }

        public bool WavesFX_VendorSpecific(uint nVendor, uint nCommand, IntPtr pData, uint nDataSize)
        {
            return WavesFXAPI.WavesFX_VendorSpecific(nVendor, nCommand, pData, nDataSize);
        }

        public bool WavesFX_SetChunk(uint nParameter, IntPtr pBuffer, ulong nSize)
        {
            return WavesFXAPI.WavesFX_SetChunk(nParameter, pBuffer, nSize);
        }

        public bool WavesFX_GetChunk(uint nParameter, IntPtr pBuffer, ref ulong nSize)
        {
            return WavesFXAPI.WavesFX_GetChunk(nParameter, pBuffer, ref nSize);
        }

        public bool WavesFX_Preset_SetTypeEx(int nOutputMode, int nSoundMode, uint nTypesEnable, uint nTypesDisable)
        {
            return WavesFXAPI.WavesFX_Preset_SetTypeEx(nOutputMode, nSoundMode, nTypesEnable, nTypesDisable);
        }

        public bool WavesFX_Preset_GetType(int nOutputMode, int nSoundMode, ref uint nType)
        {
            return WavesFXAPI.WavesFX_Preset_GetType(nOutputMode, nSoundMode, ref nType);
        }

        private static IntPtr ToUserData(object userData)
        {
            if (userData == null)
            {
                return IntPtr.Zero;
            }

            IntPtr pUserData = Marshal.AllocHGlobal(Marshal.SizeOf(userData));
            Marshal.StructureToPtr(userData, pUserData, false);

            return pUserData;
        }

        private static void FreeUserData(ref IntPtr pUserData)
        {
            if (pUserData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pUserData);
                pUserData = IntPtr.Zero;
            }
        }
    }
}

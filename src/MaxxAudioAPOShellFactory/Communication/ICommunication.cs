using System;

namespace MaxxAudioAPOShellFactory.Communication
{
    /// <summary>
    /// Transport to the Waves MaxxAudio service (the WavesFX API).
    /// </summary>
    public interface ICommunication
    {
        bool WavesFX_Initialize(string strConnection, int nFlags, string strPath);

        bool WavesFX_Uninitialize();

        bool WavesFX_RegisterChangeNotification(Action<uint, double, IntPtr> fnToCall, object userData);

        bool WavesFX_Preset_RegisterChangeNotification(Action<int, int, IntPtr> fnToCall, object userData);

        bool WavesFX_IsConnectionActive();

        bool WavesFX_Preset_GetActive(ref int nOutputMode, ref int nSoundMode);

        bool WavesFX_GetRuntimeData_Value(uint nParameter, ref int nValue);

        bool WavesFX_GetRuntimeData_Value(uint nParameter, System.Text.StringBuilder buffer, uint nBufferSize);

        bool WavesFX_Preset_GetName(System.Text.StringBuilder buffer, uint nBufferSize, int nOutputMode, int nSoundMode, int nType);

        bool WavesFX_Preset_GetOutputName(System.Text.StringBuilder buffer, uint nBufferSize, uint nOutputMode);

        bool WavesFX_Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount);

        bool WavesFX_GetParameter(uint nParameter, out double pdValue);

        bool WavesFX_SetParameter(uint nParameter, double dValue);

        bool WavesFX_VendorSpecific(uint nVendor, uint nCommand, IntPtr pData, uint nDataSize);

        bool WavesFX_SetChunk(uint nParameter, IntPtr pBuffer, ulong nSize);

        bool WavesFX_GetChunk(uint nParameter, IntPtr pBuffer, ref ulong nSize);

        bool WavesFX_Preset_SetTypeEx(int nOutputMode, int nSoundMode, uint nTypesEnable, uint nTypesDisable);

        bool WavesFX_Preset_GetType(int nOutputMode, int nSoundMode, ref uint nType);
    }
}

using System;
using System.Text;

namespace MaxxAudioAPOShellFactory.Controller
{
    abstract partial class BaseController
    {
        public bool RegisterChangeNotification(Action<uint, double, IntPtr> fnToCall, object userData)
        {
            if (!IsCommunicatorAvailable)
            {
                return false;
            }

            return _comm.WavesFX_RegisterChangeNotification(fnToCall, userData);
        }

        public bool Preset_RegisterChangeNotification(Action<int, int, IntPtr> fnToCall, object userData)
        {
            if (!IsCommunicatorAvailable)
            {
                return false;
            }

            return _comm.WavesFX_Preset_RegisterChangeNotification(fnToCall, userData);
        }

        public bool IsConnectionActive()
        {
            return IsCommunicatorAvailable && _comm.WavesFX_IsConnectionActive();
        }

        public bool Preset_GetActive(ref int nOutputMode, ref int nSoundMode)
        {
            return IsCommunicatorAvailable && _comm.WavesFX_Preset_GetActive(ref nOutputMode, ref nSoundMode);
        }

        public bool GetRuntimeData_Value(uint Parameter, ref int Value)
        {
            return IsCommunicatorAvailable && _comm.WavesFX_GetRuntimeData_Value(Parameter, ref Value);
        }

        public bool GetRuntimeData_Value(uint Parameter, StringBuilder buffer, uint nBufferSize)
        {
            return IsCommunicatorAvailable && _comm.WavesFX_GetRuntimeData_Value(Parameter, buffer, nBufferSize);
        }

        public bool Preset_GetName(StringBuilder buffer, uint nBufferSize, int nOutputMode, int nSoundMode, int nType)
        {
            return IsCommunicatorAvailable && _comm.WavesFX_Preset_GetName(buffer, nBufferSize, nOutputMode, nSoundMode, nType);
        }

        public bool Preset_GetOutputName(StringBuilder buffer, uint nBufferSize, uint nOutputMode)
        {
            return IsCommunicatorAvailable && _comm.WavesFX_Preset_GetOutputName(buffer, nBufferSize, nOutputMode);
        }

        public bool Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount)
        {
            return IsCommunicatorAvailable && _comm.WavesFX_Preset_GetCount(ref nOutputModeCount, ref nSoundModeCount);
        }

        public bool SetChunk(uint nParameter, IntPtr pBuffer, ulong nSize)
        {
            if (!IsCommunicatorAvailable || !IsChunkSupported(nParameter))
            {
                return false;
            }

            return _comm.WavesFX_SetChunk((uint)_mapChunk[ConvertChunkToString(nParameter)], pBuffer, nSize);
        }

        public bool Preset_SetTypeEx(int nOutputMode, int nSoundMode, uint nTypesEnable, uint nTypesDisable)
        {
            return IsCommunicatorAvailable && _comm.WavesFX_Preset_SetTypeEx(nOutputMode, nSoundMode, nTypesEnable, nTypesDisable);
        }

        public bool Preset_GetType(int nOutputMode, int nSoundMode, ref uint nType)
        {
            return IsCommunicatorAvailable && _comm.WavesFX_Preset_GetType(nOutputMode, nSoundMode, ref nType);
        }
    }
}

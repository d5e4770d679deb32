/*
 * Wraps a communicator obtained from the virtual Prepare call and forwards initialization,
 * parameter, chunk and vendor-specific requests to it, returning false whenever no communicator
 * exists. Subclasses supply the communicator, the support checks, the id-to-name conversions and
 * the contents of the three maps; the base defaults reject every id. Caller ids become names, and
 * names become API ids through the maps. API change notifications return through a static callback
 * that recovers the controller from user data and raises ValueChangeCallback.
 */
using MaxxAudioAPOShellFactory.Communication;
using MaxxAudioAPOShellFactory.Communication.Shell;
using MaxxAudioAPOShellFactory.Communication.Unmanaged;
using MaxxAudioPro;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace MaxxAudioAPOShellFactory.Controller
{
    abstract partial class BaseController : IController, ICommunicationBuilder
    {
        protected ICommunication _comm = null;
        private bool IsCommunicatorAvailable
        {
            get
            {
                return _comm != null;
            }
        }

        /// <summary>
        /// Name-to-API-id tables used after an id passes its support check; the base class only
        /// reads them.
        /// </summary>
        protected Dictionary<string, APIValueType> _map;
        protected Dictionary<string, ChunkValueType> _mapChunk;
        protected Dictionary<string, APIMeterValueType> _mapMeter;

        public BaseController()
        {
            // Prepare runs from the base constructor, before any derived constructor body, so an
            // override can rely only on derived field initializers.
            _comm = Prepare();
        }

        public virtual ICommunication Prepare() { return null; }
        protected virtual bool IsParameterSupported(uint type) { return false; }
        protected virtual bool IsChunkSupported(uint type) { return false; }
        protected virtual bool IsMeterSupported(uint type) { return false; }
        protected virtual uint ConvertToAppValueType(APIValueType type) { return 0; }
        protected virtual string ConvertToString(uint type) { return ""; }
        protected virtual string ConvertChunkToString(uint type) { return ""; }
        protected virtual string ConvertMeterToString(uint type) { return ""; }

        public event ChangeNotificationCallback ValueChangeCallback;
        private void OnValueCallbackFromAPIToLayer(object parameter, double value)
        {
            ValueChangeCallback?.Invoke(parameter, value);
        }

        public virtual bool Initialize(string strConnection = "", int nFlags = 0, string strPath = "")
        {
            if (!IsCommunicatorAvailable)
            {
                return false;
            }

            return _comm.WavesFX_Initialize(strConnection, nFlags, strPath);
        }

        protected bool RegisterCallback()
        {
            if (!IsCommunicatorAvailable)
            {
                return false;
            }

            // The controller itself is passed as user data so the static callback can find which
            // instance should raise ValueChangeCallback.
            WavesFXAPI.CallBackData params_cb = new WavesFXAPI.CallBackData() { data = this };
            return _comm.WavesFX_RegisterChangeNotification(new Action<uint, double, IntPtr>(WAVES_CALLBACK_PARAMETER_CHANGED), params_cb);
        }

        public virtual bool Uninitialize()
        {
            if (!IsCommunicatorAvailable)
            {
                return false;
            }

            return _comm.WavesFX_Uninitialize();
        }

        public bool GetParameter(uint nParameter, out double pdValue)
        {
            if (!IsCommunicatorAvailable || !IsParameterSupported(nParameter))
            {
                pdValue = 0;
                return false;
            }

            // A supported id must convert to a name present in _map; otherwise the dictionary
            // indexer throws KeyNotFoundException instead of returning false.
            return _comm.WavesFX_GetParameter((uint)_map[ConvertToString(nParameter)], out pdValue);
        }

        public bool SetParameter(uint nParameter, double pdValue)
        {
            if (!IsCommunicatorAvailable || !IsParameterSupported(nParameter))
            {
                return false;
            }

            return _comm.WavesFX_SetParameter((uint)_map[ConvertToString(nParameter)], pdValue);
        }

        /// <summary>
        /// nSize is passed through by reference, so the communicator can report the chunk size back
        /// to the caller.
        /// </summary>
        public bool GetChunk(uint nChunk, IntPtr pBuffer, ref ulong nSize)
        {
            if (!IsCommunicatorAvailable || !IsChunkSupported(nChunk))
            {
                return false;
            }

            return _comm.WavesFX_GetChunk((uint)_mapChunk[ConvertChunkToString(nChunk)], pBuffer, ref nSize);
        }

        public bool VendorSpecific(uint nVendor, uint nCommand, IntPtr pData, uint nDataSize)
        {
            // The command id, not the vendor id, is checked and translated through the meter map;
            // nVendor is forwarded unchanged.
            if (!IsCommunicatorAvailable || !IsMeterSupported(nCommand))
            {
                return false;
            }

            return _comm.WavesFX_VendorSpecific(nVendor, (uint)_mapMeter[ConvertMeterToString(nCommand)], pData, nDataSize);
        }

        private static APIValueType GetAPIValueType(uint nValue)
        {
            // Enum.ToObject does not validate, so an undefined number yields an unnamed
            // APIValueType value rather than failing.
            return (APIValueType)(Enum.ToObject(typeof(APIValueType), nValue));
        }

        /// <summary>
        /// Receives the API parameter id and its new value; translation runs in reverse, from API
        /// id back to the application id.
        /// </summary>
        private static void WAVES_CALLBACK_PARAMETER_CHANGED(uint nFuture, double dFuture, IntPtr pUserData)
        {
            APIValueType value = GetAPIValueType(nFuture);
            // NotSet ids are dropped before the user data is ever unmarshaled.
            if (APIValueType.NotSet == value)
            {
                return;
            }
            // Rebuilds the CallBackData registered in RegisterCallback to recover the owning
            // controller.
            var obj = Marshal.PtrToStructure(pUserData, typeof(WavesFXAPI.CallBackData));
            if (obj.GetType() == typeof(WavesFXAPI.CallBackData))
            {
                BaseController cb = ((WavesFXAPI.CallBackData)(obj)).data as BaseController;
                if (cb != null)
                {
                    // The converted application id must also pass IsParameterSupported, so API
                    // changes the subclass does not expose never reach subscribers.
                    uint valueAppToLayer = cb.ConvertToAppValueType(value);
                    if (cb.IsParameterSupported(valueAppToLayer))
                    {
                        cb.OnValueCallbackFromAPIToLayer(valueAppToLayer, (dFuture));
                    }
                }
            }
        }
    }
}

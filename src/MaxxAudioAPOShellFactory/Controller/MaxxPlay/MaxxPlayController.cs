/*
 * Drives one controller variant through BaseController by supplying its own parameter, chunk and
 * meter vocabularies and a shell RPC communication channel. The constructor first creates the
 * channel, then turns each enum list into a name-keyed map against the shared API enums. The
 * overrides use those maps in two directions. Given a raw uint code, they cast it to the app enum
 * and check its name, which answers "is this supported?". Given an APIValueType, they search the
 * map's values to recover the app code. Initialize must be called after construction to open the
 * connection and register the callback.
 */
using MaxxAudioAPOShellFactory.Communication;
using MaxxAudioAPOShellFactory.Communication.Shell;
using MaxxAudioPro;
using System;
using System.Collections.Generic;
using System.Linq;

using MaxxAudioWavesFx;
using MaxxPlay;

namespace MaxxAudioAPOShellFactory.Controller.MaxxPlay
{
    class MaxxPlayController : BaseController
    {
        /// <summary>
        /// Passed as the flags argument to base.Initialize. The arguments given to this class's
        /// Initialize are not used.
        /// </summary>
        private const int MODE_LOAD_ENDPOINT_FROM_XML = 64;

        /// <summary>
        /// Only names here that also exist in APIValueType end up in _map. Entries with no
        /// counterpart are dropped silently by BuildMap, so adding a value here has no effect
        /// unless the shared enum has the same name.
        /// </summary>
        private List<MaxxPlayAPIValueType> _aAppParams = new List<MaxxPlayAPIValueType>()
        {
            MaxxPlayAPIValueType.GlobalPower,
            MaxxPlayAPIValueType.SystemVolume,
            MaxxPlayAPIValueType.RenderMuteState,
            MaxxPlayAPIValueType.VoiceMicVolume,
            MaxxPlayAPIValueType.CaptureMuteState,
            MaxxPlayAPIValueType.AudioMaxxBassPower,
            MaxxPlayAPIValueType.AudioMaxxBass,
            MaxxPlayAPIValueType.AudioDetailsPower,
            MaxxPlayAPIValueType.AudioDetails,
            MaxxPlayAPIValueType.AudioMaxxDialogPower,
            MaxxPlayAPIValueType.AudioMaxxDialogIntensity,
            MaxxPlayAPIValueType.NoiseGatePower,
            MaxxPlayAPIValueType.NoiseGateThreshold,
            MaxxPlayAPIValueType.GameAudioEQPower,
            MaxxPlayAPIValueType.GameAudioEQ31,
            MaxxPlayAPIValueType.GameAudioEQ63,
            MaxxPlayAPIValueType.GameAudioEQ125,
            MaxxPlayAPIValueType.GameAudioEQ250,
            MaxxPlayAPIValueType.GameAudioEQ500,
            MaxxPlayAPIValueType.GameAudioEQ1K,
            MaxxPlayAPIValueType.GameAudioEQ2K,
            MaxxPlayAPIValueType.GameAudioEQ4K,
            MaxxPlayAPIValueType.GameAudioEQ8K,
            MaxxPlayAPIValueType.GameAudioEQ16K,
            MaxxPlayAPIValueType.MicEQPower,
            MaxxPlayAPIValueType.MicEQ31,
            MaxxPlayAPIValueType.MicEQ63,
            MaxxPlayAPIValueType.MicEQ125,
            MaxxPlayAPIValueType.MicEQ250,
            MaxxPlayAPIValueType.MicEQ500,
            MaxxPlayAPIValueType.MicEQ1K,
            MaxxPlayAPIValueType.MicEQ2K,
            MaxxPlayAPIValueType.MicEQ4K,
            MaxxPlayAPIValueType.MicEQ8K,
            MaxxPlayAPIValueType.MicEQ16K,
            MaxxPlayAPIValueType.ChatAudioEQPower,
            MaxxPlayAPIValueType.ChatAudioEQ31,
            MaxxPlayAPIValueType.ChatAudioEQ63,
            MaxxPlayAPIValueType.ChatAudioEQ125,
            MaxxPlayAPIValueType.ChatAudioEQ250,
            MaxxPlayAPIValueType.ChatAudioEQ500,
            MaxxPlayAPIValueType.ChatAudioEQ1K,
            MaxxPlayAPIValueType.ChatAudioEQ2K,
            MaxxPlayAPIValueType.ChatAudioEQ4K,
            MaxxPlayAPIValueType.ChatAudioEQ8K,
            MaxxPlayAPIValueType.ChatAudioEQ16K,
            MaxxPlayAPIValueType.TeamFocusPower,
            MaxxPlayAPIValueType.TeamFocusPreset,
            MaxxPlayAPIValueType.DefaultDeviceState,
            MaxxPlayAPIValueType.NxCameraDevice,
            MaxxPlayAPIValueType.NumOfCameraDevices,
            MaxxPlayAPIValueType.NXPower,
            MaxxPlayAPIValueType.NXPreset,
            MaxxPlayAPIValueType.TrackCamera,
            MaxxPlayAPIValueType.NxRoomAmountIntensity,
            MaxxPlayAPIValueType.HyperSensePower,
            MaxxPlayAPIValueType.HyperSensePreset,
            MaxxPlayAPIValueType.HyperSenseIntensity,
            MaxxPlayAPIValueType.NxCircumference,
            MaxxPlayAPIValueType.NxInterAuralArc,
            MaxxPlayAPIValueType.NXMainHeadChanged,
            MaxxPlayAPIValueType.NXTrackerStatus,
            MaxxPlayAPIValueType.NxSweetSpot,
            MaxxPlayAPIValueType.SurroundMeterChanged,
            MaxxPlayAPIValueType.SurroundLeftChannelPower,
            MaxxPlayAPIValueType.SurroundRightChannelPower,
            MaxxPlayAPIValueType.SurroundCenterChannelPower,
            MaxxPlayAPIValueType.SurroundLfeChannelPower,
            MaxxPlayAPIValueType.SurroundRearLeftChannelPower,
            MaxxPlayAPIValueType.SurroundRearRightChannelPower,
            MaxxPlayAPIValueType.SurroundSidesLeftChannelPower,
            MaxxPlayAPIValueType.SurroundSidesRightChannelPower,
            MaxxPlayAPIValueType.GameChatMix,
            MaxxPlayAPIValueType.ChatPreset,
            MaxxPlayAPIValueType.RenderDefaultDeviceState,
        };

        /// <summary>
        /// Source names for _mapChunk, matched by name against ChunkValueType.
        /// </summary>
        private List<MaxxPlayChunkValueType> _aAppChunks = new List<MaxxPlayChunkValueType>()
        {
            MaxxPlayChunkValueType.CameraList,
        };

        /// <summary>
        /// Source names for _mapMeter, matched by name against APIMeterValueType.
        /// </summary>
        private List<MaxxPlayAPIMeterValueType> _aAppMeters = new List<MaxxPlayAPIMeterValueType>()
        {
            MaxxPlayAPIMeterValueType.Meter_NX_MainHeadPosition,
            MaxxPlayAPIMeterValueType.Meter_NX_TrackingStatus,
            MaxxPlayAPIMeterValueType.Meter_NX_Surround,
        };

        /// <summary>
        /// _comm is set before the maps are built. Construction does not connect; that happens in
        /// Initialize.
        /// </summary>
        public MaxxPlayController()
        {
            _comm = Prepare();
            BuildParamMap();
            BuildChunkMap();
            BuildMeterMap();
        }

        /// <summary>
        /// Map keys are the app enum names, as in "GameAudioEQ1K". IsParameterSupported and
        /// ConvertToAppValueType depend on that exact string form.
        /// </summary>
        private void BuildParamMap()
        {
            List<string> lParams = new List<string>();
            foreach (MaxxPlayAPIValueType entry in _aAppParams)
            {
                lParams.Add(entry.ToString());
            }

            // api string and enum type mappings   
            _map = MaxxAudioParamDictionary.BuildMap(lParams);
        }

        /// <summary>
        /// Same name-matching scheme as BuildParamMap, but against ChunkValueType.
        /// </summary>
        private void BuildChunkMap()
        {
            List<string> lChunks = new List<string>();
            foreach (MaxxPlayChunkValueType entry in _aAppChunks)
            {
                lChunks.Add(entry.ToString());
            }

            // api string and enum type mappings   
            _mapChunk = MaxxAudioParamDictionary.BuildChunkMap(lChunks);
        }

        /// <summary>
        /// Same name-matching scheme as BuildParamMap, but against APIMeterValueType.
        /// </summary>
        private void BuildMeterMap()
        {
            List<string> lMeters = new List<string>();
            foreach (MaxxPlayAPIMeterValueType entry in _aAppMeters)
            {
                lMeters.Add(entry.ToString());
            }

            // api string and enum type mappings   
            _mapMeter = MaxxAudioParamDictionary.BuildMeterMap(lMeters);
        }

        /// <summary>
        /// Each call returns a new channel from the factory, which yields null if the Shell
        /// communication type cannot be resolved.
        /// </summary>
        public override ICommunication Prepare()
        {
            return new CommunicationFactory().Create(CommunicationType.Shell, ShellType.eRPCNative);
        }

        /// <summary>
        /// Because of &amp;&amp; short-circuiting, RegisterCallback runs only after base.Initialize
        /// succeeds. A failure in either step returns false rather than throwing.
        /// </summary>
        public override bool Initialize(string strConnection = "", int nFlags = 0, string strPath = "")
        {
            return (base.Initialize("MaxxPlayClient", MODE_LOAD_ENDPOINT_FROM_XML) && RegisterCallback());
        }

        /// <summary>
        /// A code that is not a named member converts to a digit string such as "999", which is
        /// never a key, so the result is false.
        /// </summary>
        protected override bool IsParameterSupported(uint type)
        {
            return _map.ContainsKey(((MaxxPlayAPIValueType)type).ToString());
        }

        protected override uint ConvertToAppValueType(APIValueType type)
        {
            MaxxPlayAPIValueType nType = MaxxPlayAPIValueType.NotSet;
            // This is a reverse lookup by value, so it is linear in the map size. If nothing
            // matches, FirstOrDefault yields a default pair with a null Key, and the method
            // returns NotSet.
            string strType = _map.Where(x => x.Value == type).FirstOrDefault().Key;
            if (!String.IsNullOrEmpty(strType))
            {
                nType = (MaxxPlayAPIValueType)(Enum.Parse(typeof(MaxxPlayAPIValueType), strType));
            }

            return (uint)nType;
        }

        protected override string ConvertToString(uint type)
        {
            return ((MaxxPlayAPIValueType)type).ToString();
        }

        /// <summary>
        /// Returns true only for chunk names kept by BuildChunkMap.
        /// </summary>
        protected override bool IsChunkSupported(uint type)
        {
            return _mapChunk.ContainsKey(((MaxxPlayChunkValueType)type).ToString());
        }

        /// <summary>
        /// Returns true only for meter names kept by BuildMeterMap.
        /// </summary>
        protected override bool IsMeterSupported(uint type)
        {
            return _mapMeter.ContainsKey(((MaxxPlayAPIMeterValueType)type).ToString());
        }

        protected override string ConvertChunkToString(uint type)
        {
            return ((MaxxPlayChunkValueType)type).ToString();
        }

        protected override string ConvertMeterToString(uint type)
        {
            return ((MaxxPlayAPIMeterValueType)type).ToString();
        }
    }
}

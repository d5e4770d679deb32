/*
 * Adapts BaseController to the RalveZa variant using the DOAPIValueType vocabulary, and builds
 * only a parameter map. Initialize acts as a gate with three checks in order: the WavesSysSvc
 * service must be installed, a registry option bit must be set, and the base RPC initialization
 * must succeed. Each failure throws RalveZaException with its own DOErrorCode instead of returning
 * false. Success therefore always returns true.
 */
using TorvoRia;
using MaxxAudioAPOShellFactory.Communication;
using MaxxAudioAPOShellFactory.Communication.Shell;
using MaxxAudioPro;
using System;
using System.Collections.Generic;
using System.ServiceProcess;

using MaxxAudioWavesFx;
using Microsoft.Win32;
using System.Linq;

namespace MaxxAudioAPOShellFactory.Controller.RalveZa
{
    class RalveZaController : BaseController
    {
        /// <summary>
        /// Parameter names kept in _map only when APIValueType has a member of the same name.
        /// </summary>
        private List<DOAPIValueType> _aAppParams = new List<DOAPIValueType>()
        {
            DOAPIValueType.GlobalPower,
            DOAPIValueType.GlobalNXPower,
            DOAPIValueType.GlobalVoiceProfile,
            DOAPIValueType.IsNXOSEnabled,
            DOAPIValueType.DoNotShowJackSenseDialog,
            DOAPIValueType.RenderDeviceState,
            DOAPIValueType.CaptureDeviceState,
            DOAPIValueType.IsDOPlatform,
            DOAPIValueType.GlobalNoiseGuard,
            DOAPIValueType.IsAutoMuteSupported,
            DOAPIValueType.DOVersion
        };

        /// <summary>
        /// No chunk or meter maps are built here, so only the parameter overrides are backed by
        /// data.
        /// </summary>
        public RalveZaController()
        {
            _comm = Prepare();
            List<string> lChunks = new List<string>();
            foreach (DOAPIValueType entry in _aAppParams)
            {
                lChunks.Add(entry.ToString());
            }

            // api string and enum type mappings   
            _map = MaxxAudioParamDictionary.BuildMap(lChunks);
        }

        public override ICommunication Prepare()
        {
            return new CommunicationFactory().Create(CommunicationType.Shell, ShellType.eRPCNative);
        }

        /// <summary>
        /// The strConnection, nFlags and strPath arguments are ignored. Callers should catch
        /// RalveZaException and read ErrorCode to tell the three failure stages apart.
        /// </summary>
        public override bool Initialize(string strConnection = "", int nFlags = 0, string strPath = "")
        {
            // check WavesSysSvc is installed
            var wavesSysSvc = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "WavesSysSvc");
            if (wavesSysSvc == null)
            {
                throw new RalveZaException("Waves audio driver is not installed", DOErrorCode.DriverNotInstalled);
            }

            if (!IsDOPlatform())
            {
                throw new RalveZaException("Waves audio plugin should not run on non DO platform", DOErrorCode.PlatformNotSupported);
            }

            if (!base.Initialize("RalveZa"))
            {
                throw new RalveZaException("Waves audio plugin failed to create RPC connection", DOErrorCode.RPCFailure);
            }

            return true;
        }

        protected override bool IsParameterSupported(uint type)
        {
            return _map.ContainsKey(((DOAPIValueType)type).ToString());
        }

        protected override uint ConvertToAppValueType(APIValueType type)
        {
            DOAPIValueType nType = DOAPIValueType.NotSet;
            string strType = _map.Where(x => x.Value == type).FirstOrDefault().Key;
            if (!String.IsNullOrEmpty(strType))
            {
                nType = (DOAPIValueType)(Enum.Parse(typeof(DOAPIValueType), strType));
            }

            return (uint)nType;
        }

        protected override string ConvertToString(uint type)
        {
            return ((DOAPIValueType)type).ToString();
        }

        /// <summary>
        /// Reads MaxxAudioOptionsEx under HKLM and tests bit 39, where VALUE_FLAG is 549755813888.
        /// A missing key, a missing value, or text that does not parse all give false.
        /// </summary>
        protected bool IsDOPlatform()
        {
            bool retVal = false;
            long VALUE_FLAG = 1L << 39;
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software\\Waves Audio\\MaxxAudio\\General"))
            {
                if (rk != null)
                {
                    object waveOptionsExObject = rk.GetValue("MaxxAudioOptionsEx");
                    if (waveOptionsExObject != null)
                    {
                        long waveOptionsExValue = 0;
                        // If parsing fails, waveOptionsExValue stays 0, so the test is false. For
                        // example, a stored value of 549755813889 gives true, while 1 gives false.
                        long.TryParse(waveOptionsExObject.ToString(), out waveOptionsExValue);
                        retVal = (VALUE_FLAG == (waveOptionsExValue & VALUE_FLAG));
                    }
                }
            }

            return retVal;
        }
    }
}

/*
 * Wraps an audio controller created through ControllerFactory, translating named plugin settings
 * into numeric controller parameters and back. Initialize must succeed before any read or write
 * reaches the controller; until then reads return per-setting defaults and writes fail. A library
 * exception during setup is kept as an error code, which GetPluginStateInfo maps to a
 * dependency-failure state. Values cross the controller boundary as doubles: flags are 1.0 or 0.0,
 * some of them inverted, and the environment profile travels as its enum number. While the stored
 * global State is false, writes to every setting except State are refused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using MaxxAudioAPOShellFactory.Controller;
using TorvoRia;
using Torritix.Obviria.Logger;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Audio;
using LorveVan;
using RalveZa.Contract.Common;

namespace RalveZa.Plugin.Audio.Manager
{
    /// <summary>
    /// Narrow contract over the service; GetSettingValue and SetSettingValue take the same setting
    /// names that ExternalService recognises.
    /// </summary>
    public interface IExternalService
    {
        bool SampleMethodInvokeISVFunctionality(bool sampleFlag);

        T GetSettingValue<T>(string propertyName);

        Result SetSettingValue(Object propertyName, Object propertyValue);
    }

    public class ExternalService : IExternalService
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ExternalService));

        /// <summary>
        /// A missing driver or an RPC failure counts as a hard dependency failure, while an
        /// unsupported platform counts as a soft one.
        /// </summary>
        private static readonly Dictionary<DOErrorCode, PluginStateInfo> _ErrorCodeMap = new Dictionary<DOErrorCode, PluginStateInfo>
        {
            { DOErrorCode.DriverNotInstalled, PluginStateInfo.HardDependencyFailure(DependencyFailCode.AudioDriverNotFound) },
            { DOErrorCode.PlatformNotSupported, PluginStateInfo.SoftDependencyFailure(DependencyFailCode.AudioPlatformNotSupported) },
            { DOErrorCode.RPCFailure, PluginStateInfo.HardDependencyFailure(DependencyFailCode.AudioRPCFailure) }
        };

        private IController _WavesController;
        /// <summary>
        /// Starts as Success and is changed only when Initialize catches a RalveZaException.
        /// </summary>
        private DOErrorCode _ErrorCode = DOErrorCode.Success;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Lets the plugin tell a missing driver apart from other setup failures before it flags
        /// the driver as absent.
        /// </summary>
        public bool IsDriverNotInstalled => DOErrorCode.DriverNotInstalled == _ErrorCode;

        public bool SampleMethodInvokeISVFunctionality(bool sampleFlag)
        {
            return true;
        }

        public bool Initialize()
        {
            try
            {
                // Once a controller exists, a repeat call skips setup and just returns the stored
                // IsInitialized.
                if (null == _WavesController)
                {
                    ControllerFactory controllerFactory = new ControllerFactory();
                    _WavesController = controllerFactory.Create(ControllerType.RalveZa, null);
                    // The controller is stored before its own Initialize runs, so an exception
                    // thrown there leaves it set while IsInitialized stays false.
                    IsInitialized = _WavesController.Initialize("", 0, "");
                    _Logger.Info(string.Format("WavesController Initialize = {0}", IsInitialized));

                    // Must follow the IsInitialized assignment, because UpdateDOVersion only
                    // writes to the controller when initialization succeeded.
                    UpdateDOVersion();
                }
            }
            catch (RalveZaException ex)
            {
                _ErrorCode = ex.ErrorCode;

                _Logger.Error("Failed to initialize WavesController", ex);
            }

            return IsInitialized;
        }

        public void Release()
        {
            // Only an initialized controller is uninitialized and dropped; one that failed is
            // kept, so a later Initialize call does not recreate it.
            if (null != _WavesController && IsInitialized)
            {
                _WavesController.Uninitialize();
                _WavesController = null;
                IsInitialized = false;
            }
        }

        public bool IsDOPlatform()
        {
            bool isDOPlatform = false;

            if (IsInitialized)
            {
                double doflag = 0.0;
                _WavesController.GetParameter((uint)DOAPIValueType.IsDOPlatform, out doflag);
                // The platform counts only when the reading is exactly 1.0; without initialization
                // the answer is false.
                isDOPlatform = 1.0 == doflag;
            }
            return isDOPlatform;
        }

        /// <summary>   Gets a setting value. </summary>
        /// <exception cref="InvalidCallException">     Thrown when a service state or parameters lead to
        ///                                             an unexpected call to this method. </exception>
        /// <exception cref="PluginInvocationException">    Thrown when an error stems from this method
        ///                                                 being called inappropriately. </exception>
        /// <exception cref="ArgumentException">            Thrown when a parameter is not a proper value as
        ///                                                 documented for this method.</exception>
        /// <exception cref="OperationCanceledException">   Thrown when the action was abandoned. </exception>
        /// <typeparam name="T">    Generic type parameter. </typeparam>
        /// <param name="propertyName"> Name of the property. </param>
        /// <returns>   The setting value. </returns>
        public T GetSettingValue<T>(string propertyName)
        {
            _Logger.Info("GetSettingValue " + propertyName);
            object value = null;
            double doubleValue = 0.0;
            bool result = false;

            // Each known name follows one pattern: set a default, then overwrite it only if the
            // controller is initialized and GetParameter succeeds. Names are compared
            // case-sensitively.
            if (propertyName.Equals("State"))
            {
                value = false;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.GlobalPower, out doubleValue);
                    if (result)
                    {
                        // Only a reading of exactly 1.0 means on; any other number, such as 0.5,
                        // reads as off.
                        value = 1.0 == doubleValue;
                    }
                }
            }
            else if (propertyName.Equals("Audio3D"))
            {
                value = false;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.GlobalNXPower, out doubleValue);
                    if (result)
                    {
                        value = 1.0 == doubleValue;
                    }
                }
            }
            else if (propertyName.Equals("Environment"))
            {
                value = DOEnvironmentProfile.QuietRoom;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.GlobalVoiceProfile, out doubleValue);
                    if (result)
                    {
                        // The double is cast straight to the enum, so a reading of 2.0 becomes the
                        // member numbered 2, whether or not such a member is defined.
                        value = (DOEnvironmentProfile)doubleValue;
                    }
                }
            }
            else if (propertyName.Equals("IsNXOSEnabled"))
            {
                value = false;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.IsNXOSEnabled, out doubleValue);
                    if (result)
                    {
                        value = 1.0 == doubleValue;
                    }
                }
            }
            else if (propertyName.Equals("JackNotification"))
            {
                value = false;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.DoNotShowJackSenseDialog, out doubleValue);
                    if (result)
                    {
                        // Inverted: the controller stores whether to suppress the jack dialog, so
                        // 0.0 means notifications are shown and reads as true.
                        value = 0.0 == doubleValue;
                    }
                }
            }
            else if (propertyName.Equals("IsRenderEffectSupported"))
            {
                value = false;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.RenderDeviceState, out doubleValue);
                    if (result)
                    {
                        // Any nonzero reading counts as supported.
                        value = 0.0 == doubleValue ? false : true;
                    }
                }
            }
            else if (propertyName.Equals("IsCaptureEffectSupported"))
            {
                value = false;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.CaptureDeviceState, out doubleValue);
                    if (result)
                    {
                        // Here only a reading of 0.0 counts as supported.
                        value = 0.0 == doubleValue;
                    }
                }
            }
            else if (propertyName.Equals("AutoMute"))
            {
                value = false;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.GlobalNoiseGuard, out doubleValue);
                    if (result)
                    {
                        value = 1.0 == doubleValue;
                    }
                }
            }
            else if (propertyName.Equals("IsAutoMuteSupported"))
            {
                value = false;
                if (IsInitialized)
                {
                    result = _WavesController.GetParameter((uint)DOAPIValueType.IsAutoMuteSupported, out doubleValue);
                    if (result)
                    {
                        value = 1.0 == doubleValue;
                    }
                }
            }
            else
            {
                // An unknown name leaves value null and result false; casting null to a value type
                // such as bool then throws NullReferenceException, while a reference type receives
                // null.
                value = null;
            }

            // Also logged when the controller was never initialized, since result stays false even
            // though a default is returned.
            if (!result)
            {
                _Logger.Error("_WavesController.GetParameter " + propertyName + " Failed");
            }

            // This unboxes, so T must match the stored type: bool for flags and
            // DOEnvironmentProfile for Environment; asking for a flag as string throws
            // InvalidCastException.
            return (T)value;
        }

        public Result SetSettingValue(Object propertyName, Object propertyValue)
        {
            _Logger.Info(string.Format("SetSettingValue {0} --> {1}", propertyName, propertyValue));
            bool result = false;
            double doubleValue = 0.0;
            // Failure code for every failed write; only the AutoMute branch replaces it.
            FailCode failCode = FailCode.AudioSetOperationFailed;

            if (IsInitialized)
            {
                // State is tested before the global-off guard, so it can always be switched back
                // on.
                if (propertyName.ToString().Equals("State"))
                {
                    // Convert.ToBoolean accepts a bool or the text True or False; text it cannot
                    // parse throws FormatException.
                    doubleValue = Convert.ToBoolean(propertyValue) ? 1.0 : 0.0;
                    result = _WavesController.SetParameter((uint)DOAPIValueType.GlobalPower, doubleValue);
                }
                else if (Settings.Settings.State?.Value == false)
                {
                    // Torritix has unified behavior where the core Waves audio state disables all other settings when false
                    return SettingsChangeResult.Fail(FailCode.AudioSetOperationFailed, new DisplayableValue<string>("Cannot change audio setting when Audio.State is false"));
                }
                else if (propertyName.ToString().Equals("Audio3D"))
                {
                    doubleValue = Convert.ToBoolean(propertyValue) ? 1.0 : 0.0;
                    result = _WavesController.SetParameter((uint)DOAPIValueType.GlobalNXPower, doubleValue);
                }
                else if (propertyName.ToString().Equals("Environment"))
                {
                    DOEnvironmentProfile environment = 0;

                    // TryParse accepts a profile name or a numeric string, so IsDefined then
                    // rejects numbers that name no profile, for example 99, and the write is
                    // reported as failed. A non-string value makes the string cast throw
                    // InvalidCastException.
                    if (Enum.TryParse((string)propertyValue, out environment))
                    {
                        if (Enum.IsDefined(typeof(DOEnvironmentProfile), environment))
                        {
                            doubleValue = (double)environment;
                            result = _WavesController.SetParameter((uint)DOAPIValueType.GlobalVoiceProfile, doubleValue);
                        }
                    }
                }
                else if (propertyName.ToString().Equals("JackNotification"))
                {
                    // Inverted for DoNotShowJackSenseDialog: True, meaning show notifications,
                    // writes 0.0.
                    doubleValue = Convert.ToBoolean(propertyValue) ? 0.0 : 1.0;
                    result = _WavesController.SetParameter((uint)DOAPIValueType.DoNotShowJackSenseDialog, doubleValue);
                }
                else if (propertyName.ToString().Equals("AutoMute"))
                {
                    doubleValue = Convert.ToBoolean(propertyValue) ? 1.0 : 0.0;
                    result = _WavesController.SetParameter((uint)DOAPIValueType.GlobalNoiseGuard, doubleValue);
                    // Applies only if this SetParameter call returned false, since failCode is
                    // read solely on the failure path.
                    failCode = FailCode.AudioAutoMuteNotAccessible;
                }
            }

            // Also reached for unrecognised names and when uninitialized; the message then shows
            // 0.0 because doubleValue was never set.
            if (!result)
            {
                string error = string.Format("_WavesController.SetParameter {0} --> {1} Failed", propertyName, doubleValue);
                return SettingsChangeResult.Fail(failCode, new DisplayableValue<string>(error));
            }
            return SettingsChangeResult.Success();
        }

        public string[] GetAudioSupportedFeaturesList()
        {
            List<string> audioSupportedFeatures = new List<string>();

            // Each check reads the controller, so an uninitialized service yields an empty array.
            if (GetSettingValue<bool>("IsAutoMuteSupported"))
            {
                audioSupportedFeatures.Add("AutoMute");
            }
            if (GetSettingValue<bool>("IsNXOSEnabled"))
            {
                audioSupportedFeatures.Add("Audio3DOverSpeaker");
            }

            return audioSupportedFeatures.ToArray();
        }

        public PluginStateInfo GetPluginStateInfo()
        {
            // Success, or any code absent from the map, yields Inactive.
            if (DOErrorCode.Success != _ErrorCode && _ErrorCodeMap.ContainsKey(_ErrorCode))
            {
                return _ErrorCodeMap[_ErrorCode];
            }

            return PluginStateInfo.Inactive;
        }

        private bool UpdateDOVersion()
        {
            bool result = false;
            var major = ApplicationData.Version.Major;
            var minor = ApplicationData.Version.Minor;
            double version = 0.0;

            // Major and minor are joined as text and parsed with the invariant culture, so the dot
            // is always the decimal separator: major 2 and minor 5 become 2.5. Nothing is written
            // when the controller is not initialized.
            if (IsInitialized &&
                double.TryParse($"{major}.{minor}", NumberStyles.Float, CultureInfo.InvariantCulture, out version))
            {
                result = _WavesController.SetParameter((uint)DOAPIValueType.DOVersion, version);
            }
            _Logger.Info($"UpdateDOVersion {version} --> {result}");

            return result;
        }
    }
}

using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin.ATI
{
    /// <summary>
    /// Wrapper class of ATI SDK.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class AtiSdkWrapper : IAtiSdkWrapper
    {
        /// <summary>
        /// Relative ATI wrapper dll path under application root folder
        /// </summary>
        private const string ATI_WRAPPER_DLL_PATH = @"Plugins\Bootstrap\AtiWrapper.dll";

        /// <summary>
        /// logger
        /// </summary>
        private static readonly ILog _Logger;

        [DllImport(ATI_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, EntryPoint = "Initialize")]
        private static extern int InitializeNative();

        [DllImport(ATI_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, EntryPoint = "UnInitialize")]
        private static extern int UnInitializeNative();

        [DllImport(ATI_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetAdapterCount")]
        private static extern int GetAdapterCountNative([MarshalAs(UnmanagedType.U4)] out uint count);

        [DllImport(ATI_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, EntryPoint = "SetVSyncMode")]
        private static extern int SetVSyncModeNative(int adapterIndex, int mode);

        [DllImport(ATI_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetVSyncMode")]
        private static extern int GetVSyncModeNative(int adapterIndex, [MarshalAs(UnmanagedType.I4)] out int mode);

        static AtiSdkWrapper()
        {
            _Logger = LogManager.GetLogger(typeof(AtiSdkWrapper));
            try
            {
                using (var unmanagedLibrary = new UnmanagedDllReference(ATI_WRAPPER_DLL_PATH))
                {
                    // failure check of the dll file only
                }
            }
            catch (System.Security.Authentication.AuthenticationException ex)
            {
                _Logger.Fatal($"{nameof(AtiSdkWrapper)}: No valid signature found on {ATI_WRAPPER_DLL_PATH}", ex);
                throw;
            }
        }

        /// <summary>
        /// Initialize all ATI graphics
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            try
            {
                int result = InitializeNative();
                if (result != 0)
                {
                    if (VideoControllerInformation.IsGraphicCardExisted("amd"))
                    {
                        _Logger.Error($"{nameof(Initialize)}: Failed to initialize ATI SDK. SDK return code is {result}.");
                    }
                    else
                    {
                        _Logger.Info($"{nameof(Initialize)}: No ATI graphic card.");
                    }
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                _Logger.Error($"{nameof(Initialize)}: Call native function failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// UnInitialize all ATI graphics
        /// </summary>
        /// <returns></returns>
        public bool UnInitialize()
        {
            try
            {
                int result = UnInitializeNative();
                if (result != 0)
                {
                    _Logger.Error($"{nameof(UnInitialize)}: Failed to unInitialize ATI SDK. SDK return code is {result}.");
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                _Logger.Error($"{nameof(UnInitialize)}: Call native function failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// Get ATI graphic card count
        /// </summary>
        /// <returns></returns>
        public int GetGraphicCount()
        {
            try
            {
                uint adapterCount;
                int result = GetAdapterCountNative(out adapterCount);
                if (result != 0)
                {
                    _Logger.Error($"{nameof(GetGraphicCount)}: Failed to get graphic count. SDK return code is {result}.");
                    return 0;
                }
                return (int)adapterCount;
            }
            catch (System.Exception ex)
            {
                _Logger.Error($"{nameof(GetGraphicCount)}: Call native function failed.", ex);
                return 0;
            }
        }

        /// <summary>
        /// Get VSync mode of an adapter
        /// </summary>
        /// <param name="adapterIndex"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool GetVSyncMode(int adapterIndex, out int mode)
        {
            try
            {
                int result = GetVSyncModeNative(adapterIndex, out mode);
                if (result != 0)
                {
                    _Logger.Error($"{nameof(GetVSyncMode)}: Failed to get VSync mode of adapter {adapterIndex}. SDK return code is {result}.");
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                mode = 0;
                _Logger.Error($"{nameof(GetVSyncMode)}: Call native function failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// Set VSync mode of an adapter
        /// </summary>
        /// <param name="adapterIndex"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool SetVSyncMode(int adapterIndex, int mode)
        {
            try
            {
                int result = SetVSyncModeNative(adapterIndex, mode);
                if (result != 0)
                {
                    _Logger.Error($"{nameof(SetVSyncMode)}: Failed to set VSync mode of adapter {adapterIndex}. SDK return code is {result}.");
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                _Logger.Error($"{nameof(SetVSyncMode)}: Call native function failed.", ex);
                return false;
            }
        }
    }
}

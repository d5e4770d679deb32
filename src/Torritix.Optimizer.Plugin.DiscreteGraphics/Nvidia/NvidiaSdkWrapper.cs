/*
 * Connects the plugin to a native wrapper library. Each public method calls one exported function,
 * treats a return code of 0 as success, and logs any other code. Nonzero codes and thrown
 * exceptions come back as false or 0 and are not rethrown. The static constructor checks the
 * library once before any call. DiscreteGraphicManager calls Initialize and then GetGraphicCount,
 * NvidiaKnob reads and writes the modes, and UnInitialize runs at deactivation. The mode calls
 * take no adapter index, so the knobs of every Nvidia adapter reach the same native calls.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin.Nvidia
{
    /// <summary>
    /// Wrapper class of Nvidia SDK.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class NvidiaSdkWrapper : INvidiaSdkWrapper
    {
        /// <summary>
        /// Relative Nvidia wrapper dll path under application root folder
        /// </summary>
        private const string NVIDIA_WRAPPER_DLL_PATH = @"Plugins\Bootstrap\NvidiaWrapper.dll";
        /// <summary>
        /// logger
        /// </summary>
        private static readonly ILog _Logger;

        /// <summary>
        /// Every entry point binds by explicit name to the same relative DLL path and returns an
        /// int status, which the methods below treat as success only when it is 0.
        /// </summary>
        [DllImport(NVIDIA_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "Initialize")]
        private static extern int InitializeNative();

        [DllImport(NVIDIA_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "UnInitialize")]
        private static extern int UnInitializeNative();

        [DllImport(NVIDIA_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "GetAdapterCount")]
        private static extern int GetAdapterCountNative([MarshalAs(UnmanagedType.U4)] out uint count);

        [DllImport(NVIDIA_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "SetVSyncMode")]
        private static extern int SetVSyncModeNative(int mode);

        [DllImport(NVIDIA_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "GetVSyncMode")]
        private static extern int GetVSyncModeNative([MarshalAs(UnmanagedType.I4)] out int mode);

        [DllImport(NVIDIA_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "SetPerfMode")]
        private static extern int SetPerfModeNative(int mode);

        [DllImport(NVIDIA_WRAPPER_DLL_PATH, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "GetPerfMode")]
        private static extern int GetPerfModeNative([MarshalAs(UnmanagedType.I4)] out int mode);

        static NvidiaSdkWrapper()
        {
            _Logger = LogManager.GetLogger(typeof(NvidiaSdkWrapper));
            try
            {
                // Opening and disposing the reference at once only checks that the library loads.
                // An AuthenticationException from it is logged as a missing valid signature and
                // rethrown. Any exception leaving a static constructor makes every later use of
                // the type throw TypeInitializationException, starting at the manager's lazy
                // getter that creates this wrapper.
                using (var unmanagedLibrary = new UnmanagedDllReference(NVIDIA_WRAPPER_DLL_PATH))
                {
                    // do nothing but failure check of the dll file
                }
            }
            catch (System.Security.Authentication.AuthenticationException ex)
            {
                _Logger.Fatal($"{nameof(NvidiaSdkWrapper)}: No valid signature found on {NVIDIA_WRAPPER_DLL_PATH}", ex);
                // let the exception fall through for PP error cases
                throw;
            }
        }

        /// <summary>
        /// Initialize all Nvidia graphics
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            try
            {
                int result = InitializeNative();
                // A nonzero code only decides the log level. A WMI lookup for a controller whose
                // name contains "nvidia" logs an error if one exists and an info line if none
                // does, and both paths return false.
                if (result != 0)
                {
                    if (VideoControllerInformation.IsGraphicCardExisted("nvidia"))
                    {
                        _Logger.Error($"{nameof(Initialize)}: Failed to initialize Nvidia SDK. SDK return code is {result}.");
                    }
                    else
                    {
                        _Logger.Info($"{nameof(Initialize)}: No Nvidia graphic card.");
                    }
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // A missing DLL, a marshalling failure or a WMI exception from the lookup above
                // all end here as false, so the manager simply adds no Nvidia adapters.
                _Logger.Error($"{nameof(Initialize)}: Call native function failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// UnInitialize  all Nvidia graphics
        /// </summary>
        /// <returns></returns>
        public bool UnInitialize()
        {
            try
            {
                int result = UnInitializeNative();
                if (result != 0)
                {
                    // Returning false keeps the manager's Nvidia flag set, and its Nvidia adapters
                    // stay in the list.
                    _Logger.Error($"{nameof(UnInitialize)}: Failed to unInitialize Nvidia SDK. SDK return code is {result}.");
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
        /// Get Nvidia graphic card count
        /// </summary>
        /// <returns></returns>
        public int GetGraphicCount()
        {
            try
            {
                int result;
                uint adapterCount;
                // On any failure this returns 0, so the manager adds no Nvidia adapters and marks
                // Nvidia as not initialized. The cast reinterprets the unsigned count, so a count
                // above int.MaxValue would turn negative and the manager's loop would add none.
                result = GetAdapterCountNative(out adapterCount);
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
        /// Set VSync mode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool SetVSyncMode(int mode)
        {
            try
            {
                int result = SetVSyncModeNative(mode);
                if (result != 0)
                {
                    _Logger.Error($"{nameof(SetVSyncMode)}: Failed to set VSync mode. SDK return code is {result}.");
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

        /// <summary>
        /// Get VSync mode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool GetVSyncMode(out int mode)
        {
            try
            {
                int result = GetVSyncModeNative(out mode);
                // If the first read returns -160, the default mode is written through the native
                // call directly, without logging, and the read is retried once. If that write
                // fails, result stays -160 and the method returns false. Example: a read of -160,
                // a successful write of 1620202130 and a reread returning 1620202130 let
                // NvidiaKnob report DEFAULT.
                if (result == -160 && SetVSyncModeNative(_DefaultVSyncMode) == 0)
                {
                    result = GetVSyncModeNative(out mode);
                }
                if (result != 0)
                {
                    _Logger.Error($"{nameof(GetVSyncMode)}: Failed to get  VSync mode. SDK return code is {result}.");
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // The out parameter must be assigned on every path, and the exception may come
                // before the native call writes it, so it is zeroed here. NvidiaKnob reads mode
                // only when true comes back.
                mode = 0;
                _Logger.Error($"{nameof(GetVSyncMode)}: Call native function failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// This equals the DEFAULT entry of NvidiaKnob's VSync map, so a value restored by
        /// GetVSyncMode maps back to DEFAULT.
        /// </summary>
        private readonly int _DefaultVSyncMode = 1620202130;
        /// <summary>
        /// Set Intensity Mode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool SetPerfMode(int mode)
        {
            try
            {
                int result = SetPerfModeNative(mode);
                if (result != 0)
                {
                    _Logger.Error($"{nameof(SetPerfMode)}: Failed to set VSync mode. SDK return code is {result}.");
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                _Logger.Error($"{nameof(SetPerfMode)}: Call native function failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// Get Intensity Mode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool GetPerfMode(out int mode)
        {
            try
            {
                int result = GetPerfModeNative(out mode);
                // This is the same single retry as in GetVSyncMode. It restores _DefaultPerfMode,
                // which equals the DEFAULT entry (2) of NvidiaKnob's performance mode map.
                if(result == -160 && SetPerfModeNative(_DefaultPerfMode) == 0)
                {
                    result = GetPerfModeNative(out mode);
                }
                if (result != 0)
                {
                    _Logger.Error($"{nameof(GetPerfMode)}: Failed to get  VSync mode. SDK return code is {result}.");
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                mode = 0;
                _Logger.Error($"{nameof(GetPerfMode)}: Call native function failed.", ex);
                return false;
            }
        }

        private readonly int _DefaultPerfMode = 2;
    }
}

/*
 * Maps IDynamicLearningWrapper calls onto exports of the native learning DLL through P/Invoke.
 * Each public method makes one native call inside a try block and logs any managed exception.
 * Instead of throwing, it returns E_FAIL, false or preset out values, so callers see only result
 * codes. Init chooses the learning procedures from feature support and keeps the two callback
 * delegates in fields until Destroy succeeds. The static constructor opens and releases a
 * reference to the DLL once, before any export is used.
 */
using Torritix.Obviria.Logger;
using Torritix.Obviria.Interop;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract.AppPerformance;
using RalveZa.Plugin.AppPerformance.Utility;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Authentication;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    [ExcludeFromCodeCoverage]
    internal class DynamicLearningWrapper : IDynamicLearningWrapper
    {
        /// <summary>
        /// Used to load the DLL in the static constructor, as the DllImport library name, and as
        /// the first argument to DynamicLearningInit.
        /// </summary>
        private const string DYNAMIC_LEARNING_DLL_PATH = @"Plugins\AppPerformance\DynamicLearning\dynamicLearning.dll";
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DynamicLearningWrapper));
        /// <summary>
        /// Kept in fields so the marshaled delegates stay reachable while native code holds their
        /// function pointers; a collected delegate would leave the library calling a freed thunk.
        /// </summary>
        private LearningStatusChangedCallback _CallbackLearningStatusChanged;
        private LearningCompletedCallback _CallbackLearningCompleted;
        /// <summary>
        /// The standard HRESULT for an unspecified failure; it is returned when the native call
        /// throws, so callers always get a non-zero code on failure.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);
        /// <summary>
        /// Evaluated once, when the type initializes; Init reads it to add storage learning.
        /// </summary>
        private static readonly bool _IsSupportedStorageLearning = FeatureSupport.IsAiBasedOptimizationSupported(ProfileManagement.PolicyType.Storage);

        static DynamicLearningWrapper()
        {
            try
            {
                // The reference is disposed at once; only an exception from creating it matters
                // here.
                using (new UnmanagedDllReference(DYNAMIC_LEARNING_DLL_PATH))
                {
                }
            }
            catch (AuthenticationException e)
            {
                _Logger.Fatal($"{nameof(DynamicLearningWrapper)}: No valid signature found on {DYNAMIC_LEARNING_DLL_PATH}", e);
                // Rethrowing from a static constructor leaves the type unusable: this access and
                // every later one throw TypeInitializationException.
                throw;
            }
        }

        /// <summary>
        /// CharSet.Auto marshals plain strings as Unicode on Windows; the name parameters below
        /// request BSTR explicitly.
        /// </summary>
        [DllImport(DYNAMIC_LEARNING_DLL_PATH, CharSet = CharSet.Auto)]
        private static extern bool DynamicLearningInit(
            [In] string dpoMonitorDllPath,
            [In] LearningProcedureType learningProcedureOption,
            [In, MarshalAs(UnmanagedType.FunctionPtr)] LearningStatusChangedCallback learningStatusChangedCallback,
            [In, MarshalAs(UnmanagedType.FunctionPtr)] LearningCompletedCallback learningCompletedCallback);

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, CharSet = CharSet.Auto)]
        private static extern bool DynamicLearningDestroy();

        /// <summary>
        /// Bound by method name, like the two imports above; the imports that follow name their
        /// exports through EntryPoint so the managed methods can end in Ex.
        /// </summary>
        [DllImport(DYNAMIC_LEARNING_DLL_PATH, CharSet = CharSet.Auto)]
        private static extern int StartLearningEx(
            [In, MarshalAs(UnmanagedType.BStr)] string processName,
            [In, MarshalAs(UnmanagedType.BStr)] string processFullPath,
            [In] int priority,
            [In, MarshalAs(UnmanagedType.Bool)] bool forceRestartLearning);

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "PauseLearning", CharSet = CharSet.Auto)]
        private static extern int PauseLearningEx(
            [In, MarshalAs(UnmanagedType.BStr)] string processName);

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "ResumeLearning", CharSet = CharSet.Auto)]
        private static extern int ResumeLearningEx(
            [In, MarshalAs(UnmanagedType.BStr)] string processName);

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "CancelAndDeleteLearning", CharSet = CharSet.Auto)]
        private static extern int CancelAndDeleteLearningEx(
            [In, MarshalAs(UnmanagedType.BStr)] string processName);

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "PauseAllLearning", CharSet = CharSet.Auto)]
        private static extern int PauseAllLearningEx();

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "ResumeAllLearning", CharSet = CharSet.Auto)]
        private static extern int ResumeAllLearningEx();

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "CancelAllLearning", CharSet = CharSet.Auto)]
        private static extern int CancelAllLearningEx();

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "GetLearningData", CharSet = CharSet.Auto)]
        private static extern int GetLearningDataEx(
            [In, MarshalAs(UnmanagedType.BStr)] string processName,
            [Out, MarshalAs(UnmanagedType.BStr)] out string processFullPath,
            [Out] out LearningAppStatus status,
            [Out, MarshalAs(UnmanagedType.R8)] out double percentLearned,
            [Out, MarshalAs(UnmanagedType.I4)] out int priority);

        /// <summary>
        /// The array comes back through SafeArrayMarshaler with the BSTR cookie.
        /// </summary>
        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "ListAllProcessesBeingLearned", CharSet = CharSet.Auto)]
        private static extern int ListAllProcessesBeingLearnedEx(
            [In] int maxAppLimit,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")] out string[] applicationNames);

        /// <summary>
        /// Two arrays, BSTR names and I4 priorities, paired by index.
        /// </summary>
        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "SetAppPriority", CharSet = CharSet.Auto)]
        private static extern int SetAppPriorityEx(
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")] string[] applicationNames,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")] int[] priorities);

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "ContinueAllLearning", CharSet = CharSet.Auto)]
        private static extern void ContinueAllLearningEx();

        [DllImport(DYNAMIC_LEARNING_DLL_PATH, EntryPoint = "StopAllLearning", CharSet = CharSet.Auto)]
        private static extern void StopAllLearningEx();

        public bool Init(LearningStatusChangedCallback learningStatusChangedCallback, LearningCompletedCallback learningCompletedCallback)
        {
            try
            {
                // Example: with storage support the value is CpuLearning | StorageLearning;
                // without it, CpuLearning alone.
                var learningProcedureOption = LearningProcedureType.CpuLearning;
                if (_IsSupportedStorageLearning)
                {
                    learningProcedureOption |= LearningProcedureType.StorageLearning;
                }

                _Logger.Info($"{nameof(Init)}: Supported Learning Procedure: {learningProcedureOption}");

                // Wrapping Invoke creates new delegates owned by this object, so they stay alive
                // even if the caller drops its own; calling Init again replaces the previous pair.
                _CallbackLearningStatusChanged = new LearningStatusChangedCallback(learningStatusChangedCallback.Invoke);
                _CallbackLearningCompleted = new LearningCompletedCallback(learningCompletedCallback.Invoke);
                return DynamicLearningInit(DYNAMIC_LEARNING_DLL_PATH, learningProcedureOption,
                    _CallbackLearningStatusChanged, _CallbackLearningCompleted);
            }
            catch (Exception e)
            {
                // Any exception, such as a DllNotFoundException, ends in a false return.
                _Logger.Error($"{nameof(Init)}: Call native function failed.", e);
            }
            return false;
        }

        public bool Destroy()
        {
            try
            {
                // The callbacks are released only when the library reports that it was destroyed;
                // on false or on an exception they stay referenced.
                if(DynamicLearningDestroy())
                {
                    // clear callback delegates, learning native dll has been destroyed.
                    _CallbackLearningStatusChanged = null;
                    _CallbackLearningCompleted = null;
                    return true;
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(Destroy)}: Call native function failed.", e);
            }
            return false;
        }

        public int StartLearning(string profileName, string processName, int priority)
        {
            int hr = E_FAIL;
            try
            {
                // forceRestartLearning is always true on this path.
                hr = StartLearningEx(profileName, processName, priority, true);
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(StartLearning)}: Call native function failed.", e);
            }
            return hr;
        }

        public int PauseLearning(string profileName)
        {
            var hr = E_FAIL;
            try
            {
                hr = PauseLearningEx(profileName);
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(PauseLearning)}: Call native function failed.", e);
            }
            return hr;
        }

        public int ResumeLearning(string profileName)
        {
            var hr = E_FAIL;
            try
            {
                hr = ResumeLearningEx(profileName);
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(ResumeLearning)}: Call native function failed.", e);
            }
            return hr;
        }

        public int CancelAndDeleteLearning(string profileName)
        {
            var hr = E_FAIL;
            try
            {
                hr = CancelAndDeleteLearningEx(profileName);
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(CancelAndDeleteLearning)}: Call native function failed.", e);
            }
            return hr;
        }

        public int PauseAllLearning()
        {
            var hr = E_FAIL;
            try
            {
                hr = PauseAllLearningEx();
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(PauseAllLearning)}: Call native function failed.", e);
            }
            return hr;
        }

        public int ResumeAllLearning()
        {
            var hr = E_FAIL;
            try
            {
                hr = ResumeAllLearningEx();
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(ResumeAllLearning)}: Call native function failed.", e);
            }
            return hr;
        }

        public int CancelAllLearning()
        {
            var hr = E_FAIL;
            try
            {
                hr = CancelAllLearningEx();
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(CancelAllLearning)}: Call native function failed.", e);
            }
            return hr;
        }

        public int GetLearningData(string profileName, out string processName,
                out LearningAppStatus status, out double percentLearned, out int priority)
        {
            var hr = E_FAIL;
            // These presets remain when the native call throws, so the caller sees an empty path,
            // Unknown, 0 percent and priority -1 along with E_FAIL.
            processName = "";
            status = LearningAppStatus.Unknown;
            percentLearned = 0.0;
            priority = -1;
            try
            {
                hr = GetLearningDataEx(profileName, out processName, out status, out percentLearned, out priority);
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(GetLearningData)}: Call native function failed.", e);
            }
            return hr;
        }

        public int ListAllProcessesBeingLearned(int maxAppLimit, out string[] names)
        {
            var hr = E_FAIL;
            // Stays null when the call throws; callers must check the result code before using
            // names.
            names = null;
            try
            {
                hr = ListAllProcessesBeingLearnedEx(maxAppLimit, out names);
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(ListAllProcessesBeingLearned)}: Call native function failed.", e);
            }
            return hr;
        }

        public int SetAppPriority(string[] names, int[] priorities)
        {
            var hr = E_FAIL;
            try
            {
                hr = SetAppPriorityEx(names, priorities);
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(SetAppPriority)}: Call native function failed.", e);
            }
            return hr;
        }

        public void ContinueAllLearning()
        {
            try
            {
                // This call and StopAllLearning return nothing; exceptions are logged and
                // swallowed here, so the agent's worker never sees them.
                ContinueAllLearningEx();
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(ContinueAllLearning)}: Call native function failed.", e);
            }
        }

        public void StopAllLearning()
        {
            try
            {
                // As with ContinueAllLearning, a failure is only logged.
                StopAllLearningEx();
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(StopAllLearning)}: Call native function failed.", e);
            }
        }
    }
}

using Torritix.Obviria.Logger;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.BiosIntf
{
    /// <summary>
    /// Contains Wrapper methods for accessing BIOS interface.
    /// </summary>
    public static class BiosIntfAgent
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BiosIntfAgent));

        /// <summary>
        /// Pointer to the object returned by the BIOS interface.
        /// </summary>
        private static IntPtr _BiosIntf = IntPtr.Zero;
        /// <summary>
        /// One lock for every native call, so no two calls ever use _BiosIntf at the same time,
        /// even calls to different functions.
        /// </summary>
        private static readonly object _BiosIntfLock;

        #region Wrapped function delegates

        internal delegate BiosIntfStatus ExecuteDACIDelegate(IntPtr hObj, ushort cbClass, ushort cbSelect, ref MarshalBiosData biosData, string pwd, PwdType pwdType);
        internal delegate BiosIntfStatus TokenFuncGet(IntPtr hObj, ushort tokenId, ref MarshalBiosData biosData);
        internal delegate BiosIntfStatus TokenFuncSet(IntPtr hObj, ushort tokenId, ref MarshalBiosData biosData, ushort value);
        internal delegate BiosIntfStatus AttributeFuncGet(IntPtr hObj, string attributeName, out string value);
        internal delegate BiosIntfStatus AttributeFuncSet(IntPtr hObj, string attributeName, string value);

        /// <summary>
        /// These are set once in the static constructor. The public methods call through them
        /// rather than through the extern methods directly.
        /// </summary>
        private static readonly Func<IntPtr> _CreateBiosIntf;
        private static readonly Func<IntPtr, BiosIntfStatus> _InitializeBiosIntf;
        private static ExecuteDACIDelegate _ExecuteDACI;
        private static readonly TokenFuncGet _GetToken;
        private static readonly TokenFuncSet _SetToken;
        private static readonly AttributeFuncGet _GetAttribute;
        private static readonly AttributeFuncSet _SetAttribute;

        #endregion

        /// <summary>
        /// Gets a value indicating whether BIOS interface object was successfully created.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        [ExcludeFromCodeCoverage]
        static BiosIntfAgent()
        {
            // Delegates and the lock are assigned before the try block, so they exist even when
            // creation or initialization fails.
            _CreateBiosIntf = BiosIntfWrapper.CreateBiosIntf;
            _InitializeBiosIntf = BiosIntfWrapper.InitializeBiosIntf;
            _ExecuteDACI = BiosIntfWrapper.ExecuteDACI;
            _GetToken = BiosIntfWrapper.GetToken;
            _SetToken = BiosIntfWrapper.SetToken;
            _GetAttribute = BiosIntfWrapper.GetAttribute;
            _SetAttribute = BiosIntfWrapper.SetAttribute;

            _BiosIntfLock = new object();

            try
            {
                // The first call into BiosIntfWrapper runs its static constructor first. A failed
                // signature check there surfaces as an exception, which the catch below logs,
                // leaving IsInitialized false.
                _BiosIntf = _CreateBiosIntf();

                // A non-SUCCESS status leaves IsInitialized false, even though _BiosIntf may
                // already hold a non-zero pointer. Every public method then returns FAILURE
                // without calling native code.
                if (_InitializeBiosIntf(_BiosIntf) != BiosIntfStatus.SUCCESS)
                {
                    _Logger.Error("Failed to initialize BiosIntf");
                    return;
                }

                IsInitialized = true;
            }
            catch (Exception ex)
            {
                _Logger.Error("Cannot create BiosIntf", ex);
            }
        }

        /// <summary>
        /// Executes ExecuteDACI BIOS function.
        /// </summary>
        /// <param name="cbClass">Class of the command.</param>
        /// <param name="cbSelect">Select of the command.</param>
        /// <param name="biosData">Attributes sent to BIOS.</param>
        /// <param name="pwd">BIOS password.</param>
        /// <param name="pwdType">Type of the password.</param>
        /// <returns>Status of completed BIOS call.</returns>
        public static BiosIntfStatus ExecuteDACI(ushort cbClass, ushort cbSelect, ref MarshalBiosData biosData, string pwd = "", PwdType pwdType = PwdType.NONE)
        {
            // Native code is only reached when both a non-zero handle and a successful
            // initialization exist.
            if (_BiosIntf == IntPtr.Zero || !IsInitialized)
            {
                return BiosIntfStatus.FAILURE;
            }

            try
            {
                lock (_BiosIntfLock)
                {
                    return _ExecuteDACI(_BiosIntf, cbClass, cbSelect, ref biosData, pwd, pwdType);
                }
            }
            catch (Exception ex)
            {
                // Managed exceptions are logged and reported as FAILURE. Callers cannot tell them
                // apart from a FAILURE status returned by the native side.
                _Logger.Error("ExecuteDACI failed", ex);
            }

            return BiosIntfStatus.FAILURE;
        }

        /// <summary>
        /// Executes GetToken BIOS function.
        /// </summary>
        /// <param name="tokenId">ID of the ACPI token to get.</param>
        /// <param name="biosData">Attributes sent to BIOS.</param>
        /// <returns>Status of completed BIOS call.</returns>
        public static BiosIntfStatus GetToken(ushort tokenId, ref MarshalBiosData biosData)
        {
            if (_BiosIntf == IntPtr.Zero || !IsInitialized)
            {
                return BiosIntfStatus.FAILURE;
            }

            try
            {
                lock (_BiosIntfLock)
                {
                    return _GetToken(_BiosIntf, tokenId, ref biosData);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("GetToken failed", ex);
            }

            return BiosIntfStatus.FAILURE;
        }

        /// <summary>
        /// Executes SetToken BIOS function.
        /// </summary>
        /// <param name="tokenId">ID of the ACPI token to get.</param>
        /// <param name="biosData">Attributes sent to BIOS.</param>
        /// <param name="value">Value to write to the BIOS.</param>
        /// <returns>Status of completed BIOS call.</returns>
        public static BiosIntfStatus SetToken(ushort tokenId, ref MarshalBiosData biosData, ushort? value = null)
        {
            if (_BiosIntf == IntPtr.Zero || !IsInitialized)
            {
                return BiosIntfStatus.FAILURE;
            }

            try
            {
                lock (_BiosIntfLock)
                {
                    // The native signature takes a plain ushort, so null is sent as 0xFFFF. An
                    // explicit value of 0xFFFF and null therefore reach the native side
                    // identically.
                    return _SetToken(_BiosIntf, tokenId, ref biosData, value ?? 0xFFFF);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("SetToken failed", ex);
            }

            return BiosIntfStatus.FAILURE;
        }

        /// <summary>
        /// Executes GetAttribute BIOS function.
        /// </summary>
        /// <param name="attributeName">Name of the attribute to get.</param>
        /// <param name="value">Returned attribute value.</param>
        /// <returns>Status of completed BIOS call.</returns>
        public static BiosIntfStatus GetAttribute(string attributeName, out string value)
        {
            // The guard below returns before the native call, so that failure path always yields
            // an empty string.
            value = string.Empty;

            if (_BiosIntf == IntPtr.Zero || !IsInitialized)
            {
                return BiosIntfStatus.FAILURE;
            }

            try
            {
                lock (_BiosIntfLock)
                {
                    return _GetAttribute(_BiosIntf, attributeName, out value);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("GetAttribute failed", ex);
            }

            return BiosIntfStatus.FAILURE;
        }

        /// <summary>
        /// Executes SetAttribute BIOS function.
        /// </summary>
        /// <param name="attributeName">Name of the attribute to set.</param>
        /// <param name="value">Attribute value.</param>
        /// <returns>Status of completed BIOS call.</returns>
        public static BiosIntfStatus SetAttribute(string attributeName, string value)
        {
            if (_BiosIntf == IntPtr.Zero || !IsInitialized)
            {
                return BiosIntfStatus.FAILURE;
            }

            try
            {
                lock (_BiosIntfLock)
                {
                    return _SetAttribute(_BiosIntf, attributeName, value);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("SetAttribute failed", ex);
            }

            return BiosIntfStatus.FAILURE;
        }
    }
}

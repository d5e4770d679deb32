/*
 * Declares the native entry points in BiosIntfWrapper.dll and, in the type initializer, checks
 * BIOSIntf.dll and then BiosIntfWrapper.dll before any of those entry points can be called. Each
 * check builds an UnmanagedDllReference and disposes it at once. An AuthenticationException from
 * either check is logged as fatal and rethrown. Every call except CreateBiosIntf takes the handle
 * returned by CreateBiosIntf as hObj.
 */
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Authentication;

namespace RalveZa.BiosIntf
{
    [ExcludeFromCodeCoverage]
    public static class BiosIntfWrapper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BiosIntfWrapper));
        private const string DLL_PATH = "BiosIntfWrapper.dll";
        private const string BIOS_INTF_DLL_PATH = "BIOSIntf.dll";

        static BiosIntfWrapper()
        {
            try
            {
                // The empty using body means the check lives entirely in constructing the
                // reference; the library it depends on is checked before the wrapper itself.
                using (var unmanagedDll = new UnmanagedDllReference(BIOS_INTF_DLL_PATH))
                { }
            }
            catch (AuthenticationException ex)
            {
                _Logger.Fatal("BiosIntfWrapper: No valid signature found on BIOSIntf.dll", ex);
                // Rethrowing out of a static constructor leaves the type uninitialized, so every
                // later call into this class throws TypeInitializationException.
                throw;
            }

            try
            {
                using (var unmanagedDll = new UnmanagedDllReference(DLL_PATH))
                { }
            }
            catch (AuthenticationException ex)
            {
                _Logger.Fatal("BiosIntfWrapper: No valid signature found on BiosIntfWrapper.dll", ex);
                throw;
            }
        }

        /// <summary>
        /// Winapi selects the platform's default calling convention.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Winapi)]
        public static extern IntPtr CreateBiosIntf();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Winapi)]
        public static extern BiosIntfStatus InitializeBiosIntf(IntPtr hObj);

        /// <summary>
        /// The struct is passed by reference, so the native side can write results back into the
        /// caller's MarshalBiosData.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Winapi)]
        public static extern BiosIntfStatus ExecuteDACI(
            IntPtr hObj,
            [MarshalAs(UnmanagedType.U2)] ushort cbClass,
            [MarshalAs(UnmanagedType.U2)] ushort cbSelect,
            [MarshalAs(UnmanagedType.Struct)] ref MarshalBiosData biosData,
            string pwd,
            PwdType pwdType);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Winapi)]
        public static extern void DeleteBiosIntf(IntPtr hObj);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Winapi)]
        public static extern BiosIntfStatus GetToken(
            IntPtr hObj,
            [MarshalAs(UnmanagedType.U2)] ushort tokenId,
            [MarshalAs(UnmanagedType.Struct)] ref MarshalBiosData biosData);

        /// <summary>
        /// BiosIntfAgent.SetToken passes 0xFFFF here when its caller supplies no value.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Winapi)]
        public static extern BiosIntfStatus SetToken(
            IntPtr hObj,
            [MarshalAs(UnmanagedType.U2)] ushort tokenId,
            [MarshalAs(UnmanagedType.Struct)] ref MarshalBiosData biosData,
            ushort value);

        /// <summary>
        /// Both strings cross as BSTRs; the marshaler frees the BSTR returned through value once it
        /// is copied into a managed string.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Winapi)]
        public static extern BiosIntfStatus GetAttribute(
            IntPtr hObj,
            [MarshalAs(UnmanagedType.BStr)] string attributeName,
            [MarshalAs(UnmanagedType.BStr)] out string value);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Winapi)]
        public static extern BiosIntfStatus SetAttribute(
            IntPtr hObj,
            [MarshalAs(UnmanagedType.BStr)] string attributeName,
            [MarshalAs(UnmanagedType.BStr)] string value);
    }
}

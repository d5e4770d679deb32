/*
 * Talks to a local service over two named pipes, building JSON command strings by hand and turning
 * the replies into flags or small integer codes. Most command methods format an object with "cmd",
 * "art" from MAIN.Art() and often "idx" and "guid", then call SendPipeMessage. SendPipeMessage
 * holds MAIN.ConfigWriteMutex and retries SendPipeMessageInternal, which takes a cached handle
 * from GetOrCreatePipeHandle, switches it to message read mode, writes the UTF-16 request and
 * peeks and reads until a whole reply is assembled. HangOnNotificationPipe instead subscribes on
 * the second pipe and keeps reading event messages for MAIN.m_NotificationClient until
 * MAIN.m_NotificationThreadRun turns false. Handles are shared across calls and threads through
 * gsPipeNameToSafeHandleDictionary. They stay open after a good exchange and are closed after
 * errors or by DisposeAllPipes.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading;

namespace ExpressConnectApi
{
    /// <summary>
    /// Everything here is static except CreateFileR. All pipe traffic shares the handle cache
    /// below, so methods running on different threads can end up using the same SafeFileHandle
    /// object.
    /// </summary>
    class PIPE_HELPER
    {
        /// <summary>
        /// Request/response pipe name; every command method that calls SendPipeMessage passes this
        /// one.
        /// </summary>
        private const string PIPE_NAME = "ZALROTRAPipe";
        /// <summary>
        /// Pipe name used only by the subscription in HangOnNotificationPipe(int, string), kept
        /// separate so the long-running read loop never shares a handle with request/response
        /// traffic.
        /// </summary>
        private const string PIPE_NAME_N = "ZALROTRAPipe_N";
        /// <summary>
        /// Size in bytes of the unmanaged buffer used for each peek and read: 0x10000 = 65536
        /// bytes, room for 32768 UTF-16 characters. A longer message arrives over several ReadFile
        /// calls, each but the last failing with ERROR_MORE_DATA.
        /// </summary>
        private const Int32 DEF_PIPE_READBUFSIZE = 0x10000;

        #region WinioConst
        /// <summary>
        /// Numeric values of the Win32 access, share and creation flags of the same names, passed
        /// straight to NativeMethods.CreateFile.
        /// </summary>
        internal class WinntConst
        {
            internal static UInt32 FILE_ATTRIBUTE_NORMAL = 0x00000080;
            internal static UInt32 FILE_SHARE_READ = 0x00000001;
            internal static UInt32 FILE_SHARE_WRITE = 0x00000002;
            internal static UInt32 FILE_SHARE_DELETE = 0x00000004;
            /// <summary>
            /// Equals FILE_SHARE_READ | FILE_SHARE_WRITE | FILE_SHARE_DELETE, that is 1 | 2 | 4 =
            /// 7.
            /// </summary>
            internal static UInt32 FILE_SHARE_VALID_FLAGS = 0x00000007;
            /// <summary>
            /// CreatePipe ORs GENERIC_READ with GENERIC_WRITE, giving 0x80000000 | 0x40000000 =
            /// 0xC0000000 as the requested access.
            /// </summary>
            internal static UInt32 GENERIC_READ = 0x80000000;
            internal static UInt32 GENERIC_WRITE = 0x40000000;
            internal static UInt32 GENERIC_EXECUTE = 0x20000000;
            internal static UInt32 GENERIC_ALL = 0x10000000;
            /// <summary>
            /// With OPEN_EXISTING, CreateFile fails instead of creating anything when the pipe or
            /// device is absent, so a server that is not listening shows up as an invalid handle.
            /// </summary>
            internal static UInt32 OPEN_EXISTING = 3;
        }

        #endregion

        /// <summary>
        /// Cache of open pipe handles keyed by the short pipe name, not the full path. In this
        /// class it is written only inside the synchronized GetOrCreatePipeHandle; DisposeAllPipes
        /// iterates it.
        /// </summary>
        internal static Dictionary<string, SafeFileHandle> gsPipeNameToSafeHandleDictionary = new Dictionary<string, SafeFileHandle>();
        /// <summary>
        /// Set once DisposeAllPipes has run, so a second call skips the close loop.
        /// </summary>
        internal static bool IsAllPipesDisposed = false;

        #region Public and Internal Methods

        #region File open and close access methods
        /// <summary>
        /// Turns a device name into a Win32 device path: one trailing backslash is dropped, then
        /// the local-device prefix is added, so "dev\" and "dev" both give "\\.\dev". Only a single
        /// backslash is removed, so "dev\\" gives "\\.\dev\".
        /// </summary>
        internal static string BuildDeviceFilenameString(string device)
        {
            string deviceName = device.EndsWith(@"\") ? device.Substring(0, device.Length - 1) : device;
            string devicePath = @"\\.\" + deviceName;
            return (devicePath);
        }

        /// <summary>
        /// Opens the device path read-only, sharing read access with other openers and failing if
        /// it does not exist. The SafeFileHandle owns the raw handle and closes it on dispose. A
        /// failed open comes back as an invalid handle rather than an exception, so callers must
        /// test IsInvalid.
        /// </summary>
        internal SafeFileHandle CreateFileR(string device)
        {
            // Now open the driver with a SafeFileHandle
            string filename = BuildDeviceFilenameString(device);
            SafeFileHandle hDevice = new SafeFileHandle(NativeMethods.CreateFile(
                filename,
                WinntConst.GENERIC_READ,
                WinntConst.FILE_SHARE_READ,
                IntPtr.Zero,
                WinntConst.OPEN_EXISTING,
                WinntConst.FILE_ATTRIBUTE_NORMAL,
                IntPtr.Zero),
                true);
            return (hDevice);
        }


        /// <summary>
        /// Closes only when errorCondition is true, so a handle that just finished a good exchange
        /// stays open and is reused from the cache. Nulling the ref parameter clears only the
        /// caller's local. The cache entry still points at the now-closed object, and
        /// GetOrCreatePipeHandle detects that through IsClosed and opens a replacement on the next
        /// call.
        /// </summary>
        private static void ClosePipe(ref SafeFileHandle hpipe, bool errorCondition)
        {
            if (errorCondition && hpipe != null)
            {
                hpipe.Close();
                hpipe = null;
            }
        }

        /// <summary>
        /// Produces the escaped body of a JSON string literal for splicing between quotes in
        /// hand-built JSON. The serializer writes the value with surrounding quotes and escapes,
        /// and Substring strips the first and last character. Example: a"b serializes to "a\"b" and
        /// comes back as a\"b. Null returns "" without serializing; an empty string serializes to
        /// "" and also yields "".
        /// </summary>
        internal static string JsonStringContent(string value)
        {
            if (null == value)
            {
                return ("");
            }
            DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(string));
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                js.WriteObject(ms, value);
                string quoted = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                return (quoted.Substring(1, quoted.Length - 2));
            }
        }

        /// <summary>
        /// Builds the full pipe path the same way BuildDeviceFilenameString builds a device path:
        /// PIPE_NAME gives "\\.\pipe\ZALROTRAPipe", and a name with one trailing backslash gives
        /// the same result.
        /// </summary>
        internal static string BuildPipeFilenameString(string name)
        {
            string pipename = name.EndsWith(@"\") ? name.Substring(0, name.Length - 1) : name;
            string pipepath = @"\\.\pipe\" + pipename;
            return (pipepath);
        }

        /// <summary>
        /// Opens an existing pipe for reading and writing with share mode 0 and no flags, so the
        /// handle does synchronous, non-overlapped I/O. When no server instance is available, the
        /// result is an invalid SafeFileHandle that the caller must check.
        /// </summary>
        internal static SafeFileHandle CreatePipe(string filename)
        {
            SafeFileHandle hpipe = new SafeFileHandle(NativeMethods.CreateFile(
                filename,
                WinntConst.GENERIC_READ | WinntConst.GENERIC_WRITE,
                0, 
                IntPtr.Zero,
                WinntConst.OPEN_EXISTING,
                0,
                IntPtr.Zero),
                true);
            return (hpipe);
        }

        /// <summary>
        /// Closes and disposes every cached handle, guarded by IsAllPipesDisposed so the loop runs
        /// only once. Entries stay in the dictionary; a later send would find them closed and open
        /// fresh handles through GetOrCreatePipeHandle.
        /// </summary>
        internal static void DisposeAllPipes()
        {
            if (!IsAllPipesDisposed)
            {
                foreach (KeyValuePair<string, SafeFileHandle> entry in gsPipeNameToSafeHandleDictionary)
                {
                    entry.Value.Close();
                    entry.Value.Dispose();
                }
                IsAllPipesDisposed = true;
            }
        }

        /// <summary>
        /// Synchronized on a static method locks on the PIPE_HELPER type for the whole call, so two
        /// threads asking for the same pipe cannot both open and cache a handle. The lock ends on
        /// return; the reads and writes done with the returned handle afterwards are not covered by
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static SafeFileHandle GetOrCreatePipeHandle(string pipename, string filename)
        {
            // Starts null so a pipe name with no cache entry falls into the open path below.
            SafeFileHandle hpipe = null;

            // Get the input/output pipe handle for communicating with the Service:
            if (gsPipeNameToSafeHandleDictionary.ContainsKey(pipename))
            {
                hpipe = gsPipeNameToSafeHandleDictionary[pipename];
            }

            // If the handle is invalid or closed, open a new one:
            if (hpipe == null || hpipe.IsInvalid || hpipe.IsClosed)
            {
                DEBUG.DEBUG_OUT(10, "[MITARIX]PIPE_HELPER:GetOrCreatePipeHandle(pipename=" + pipename + " ...) CREATE NEW PIPE HANDLE" + "\n");
                Logger.Instance.Log("GetOrCreatePipeHandle: CreatePipe(" + filename + ") for pipename "+pipename);
                hpipe = PIPE_HELPER.CreatePipe(filename);
                // The new handle is cached even when CreatePipe failed. The caller sees IsInvalid
                // and returns -1, and because an invalid entry is replaced, the next call tries to
                // open again.
                gsPipeNameToSafeHandleDictionary[pipename] = hpipe;
            }
            return (hpipe);
        }

        /// <summary>
        /// Performs one request/response exchange and reports a status code. -1 means no usable
        /// handle, -2 the read mode could not be set, -3 the write failed, -4 nothing was read
        /// back, and 0 means a non-empty reply sits in ResponseText. After a mode or write failure
        /// or a peek/read timeout the handle is closed, so the next call reopens it.
        /// SendPipeMessage relies on these exact codes to decide whether to retry.
        /// </summary>
        private static Int32 SendPipeMessageInternal(string pipename, string OutText, ref string ResponseText)
        {
            string filename = BuildPipeFilenameString(pipename);
            // Cleared first so the early returns (-1, -2, -3) leave it empty and the read loop
            // appends to a fresh string.
            ResponseText = "";
            SafeFileHandle hpipe = GetOrCreatePipeHandle(pipename, filename);
            if (hpipe == null || hpipe.IsInvalid || hpipe.IsClosed)
            {
                Logger.Instance.Log("SendPipeMessage(): CreatePipe() failed for pipe "+pipename  );
                return (-1);
            }

            // Set message-type-read mode:        
            IntPtr dwMode = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(UInt32)));
            // The DWORD buffer is freed on both branches below, right after
            // SetNamedPipeHandleState has read it.
            Marshal.WriteInt32(dwMode, 0, 2); // PIPE_READMODE_MESSAGE
            // The two null pointers leave collection count and timeout unchanged. Message mode
            // makes each ReadFile return data from one server message only, failing with
            // ERROR_MORE_DATA while the message is longer than the buffer; the read loop depends
            // on that.
            bool blooperr = NativeMethods.SetNamedPipeHandleState(hpipe, dwMode, IntPtr.Zero, IntPtr.Zero);
            if (!blooperr)
            {
                UInt32 tx = NativeMethods.GetLastError();
                DEBUG.DEBUG_OUT(10, "[MITARIX]SetNamedPipeHandleState() [" + pipename + "] FAILED!" + "\n");
                Marshal.FreeHGlobal(dwMode);
                // Closing here marks the cached entry as closed, so a retry from SendPipeMessage
                // opens a fresh handle.
                PIPE_HELPER.ClosePipe(ref hpipe, true);
                Logger.Instance.Log("SetNamedPipeHandleState() failed: " + tx.ToString() + ", for pipe " + pipename);
                return (-2);
            }
            Marshal.FreeHGlobal(dwMode);

            // Write command string to pipe:
            IntPtr stringBuffer = Marshal.StringToHGlobalUni(OutText);
            Int32 cbBytesWritten = 0;
            // Sends OutText as UTF-16 without its terminator: Length * 2 bytes, e.g. "{}" is 4
            // bytes, so the null that StringToHGlobalUni appends is not written.
            blooperr = NativeMethods.WriteFile(hpipe, stringBuffer, OutText.Length * 2, out cbBytesWritten, IntPtr.Zero);
            if (!blooperr)
            {
                UInt32 tx = NativeMethods.GetLastError();
                DEBUG.DEBUG_OUT(10, "[MITARIX]WriteFile() [" + pipename + "] FAILED! GetLastError()=" + tx.ToString() + "\n");
                Logger.Instance.Log("WriteFile, stringBuffer = " + stringBuffer.ToString() + ", failed, " + tx.ToString() + ", for pipe " + pipename);
                Marshal.FreeHGlobal(stringBuffer);
                // Same close-on-error as the mode step; SendPipeMessage retries a -3 after 100 ms.
                PIPE_HELPER.ClosePipe(ref hpipe, true);
                return (-3);
            }
            Marshal.FreeHGlobal(stringBuffer);

            // Read back result:            
            Int32 cbRead = DEF_PIPE_READBUFSIZE;
            // One unmanaged buffer serves both PeekNamedPipe and ReadFile for the whole exchange
            // and is freed once after the loop.
            IntPtr ioBuffer = Marshal.AllocHGlobal(cbRead);
            UInt32 t = 0;            

            // Set by any timeout or bad-handle check; after the loop it decides whether the handle
            // is closed or left cached.
            bool fPipeHandleError = false;

            // Wait for response...
            DEBUG.DEBUG_OUT(1, "[MITARIX]PIPE_HELPER:SendPipeMessageInternal(pipename=" + pipename + " ...) waiting for response" + "\n");
            // Counts failed ReadFile calls across the whole exchange; above 2000 the exchange
            // stops with an error.
            UInt32 x = 0;
            // Repeats only after a failed read, and then only while the message continues
            // (ERROR_MORE_DATA) or no text has arrived yet. A successful read ends it, and so does
            // a failure with another error once some text was collected. Example: a 102400-byte
            // reply arrives as a 65536-byte chunk with ERROR_MORE_DATA, then the other 36864 bytes
            // with success, so there are two passes.
            do
            {
                // Reset each pass so an ERROR_MORE_DATA from the previous chunk cannot keep the
                // loop going after a read that succeeded.
                t = 0;
                Int32 actuallyRead = 0;

                // PEEK pipe handle first:
                // (because don't want to read in partial-response and therefore need to avoid synchronous read with pipe-message-type-read-mode and fPipeFinished == false) 
                Int32 cbAvail = 0;
                Int32 cbThisMessage = 0;
                {
                    Int32 cbBytesReadPeek = 0;
                    bool isPeekNamedPipeSuccess = false;
                    UInt32 numPeeks = 0;
                    // Spins until a peek succeeds with at least one byte, so ReadFile below is
                    // called only when data is waiting. Each failed or empty peek costs one
                    // MAIN.Sleep(1). After 15000 of them the exchange gives up, which at 1 ms per
                    // sleep is at least about 15 seconds.
                    while (!isPeekNamedPipeSuccess || cbBytesReadPeek == 0)
                    {
                        // Checked on every pass because the handle object is shared through the
                        // cache and another thread's error path can close it while this one waits.
                        if (hpipe == null || hpipe.IsInvalid || hpipe.IsClosed)
                        {
                            DEBUG.DEBUG_OUT(10, "[MITARIX]PEEK: BAD PIPE HANDLE [" + pipename + "] after send..." + "\n");
                            fPipeHandleError = true;
                            break;
                        }

                        // PeekNamedPipe copies up to cbRead bytes without removing them from the
                        // pipe; cbBytesReadPeek is the count the loop tests.
                        isPeekNamedPipeSuccess = NativeMethods.PeekNamedPipe(hpipe, ioBuffer, cbRead, out cbBytesReadPeek, out cbAvail, out cbThisMessage);
                        if (!isPeekNamedPipeSuccess || cbBytesReadPeek == 0)
                        {
                            numPeeks++;
                            if (numPeeks > 15000)
                            {
                                DEBUG.DEBUG_OUT(10, "[MITARIX]PeekNamedPipe() [" + pipename + "] HUNG!" + "\n");
                                fPipeHandleError = true;
                                break;
                            }
                            else
                            {
                                MAIN.Sleep(1);  // (always delays 1ms)
                            }
                        }

                    }
                }

                // A peek timeout or bad handle skips the read entirely; fPipeHandleError then
                // makes the close after the loop actually close the handle.
                if (fPipeHandleError)
                {
                    break;
                }

                if (hpipe == null || hpipe.IsInvalid || hpipe.IsClosed)  // Double-check because many threads could be waiting on same pipe
                {
                    DEBUG.DEBUG_OUT(10, "[MITARIX]Before Read: BAD PIPE HANDLE [" + pipename + "] after send..." + "\n");
                    fPipeHandleError = true;
                    break;
                }

                // In message mode this succeeds once the rest of the current message fits in the
                // buffer, or fails with ERROR_MORE_DATA when more remains. In both cases
                // actuallyRead bytes were copied and are used below.
                blooperr = NativeMethods.ReadFile(hpipe, ioBuffer, cbRead, out actuallyRead, IntPtr.Zero);
                if (!blooperr)
                {
                    t = NativeMethods.GetLastError();
                }

                // Bytes become characters two at a time, so a 65536-byte chunk gives 32768
                // characters. Trailing nulls the sender may append are trimmed so they do not end
                // up in the middle of the concatenated reply.
                if (actuallyRead > 0)
                {
                    ResponseText += Marshal.PtrToStringUni(ioBuffer, actuallyRead / 2).TrimEnd('\0');
                }
                
                // Every false return from ReadFile, including the ERROR_MORE_DATA chunks of a long
                // message, adds one to x and one 1 ms sleep; the 2001st failure stops the exchange
                // with fPipeHandleError.
                if (!blooperr)
                {
                    ++x;
                    if (x > 2000)
                    {
                       DEBUG.DEBUG_OUT(10, "[MITARIX]ReadFile() [" + pipename + "] FAILED! GetLastError()=" + t.ToString() + "\n");
                       fPipeHandleError = true;
                       break;
                    }
                    else
                    {
                        MAIN.Sleep(1);   // (always delays 1ms)
                    }
                }
            } while (!blooperr && (t == NativeMethods.ERROR_MORE_DATA || ResponseText.Length == 0));

            // Freed before the close, after every exit from the loop, since the buffer is no
            // longer needed once the text has been copied out.
            Marshal.FreeHGlobal(ioBuffer);
            // Closes only when an error or timeout occurred; after a good exchange the handle
            // stays in the cache for the next command.
            PIPE_HELPER.ClosePipe(ref hpipe, fPipeHandleError);

            // An exchange that collected no text, whether from a timeout or an empty reply, is
            // reported as -4, which SendPipeMessage treats as final without retrying.
            if (ResponseText.Length == 0)
            {
                return (-4);
            }

            // A reply containing "code":100 sets MAIN.UnauthorizedPipeAccess and blocks this
            // thread for 5 seconds. That wait happens while MAIN.ConfigWriteMutex from
            // SendPipeMessage is still held, and the exchange still returns 0.
            if (ResponseText.Contains("\"code\":100"))
            {
                MAIN.UnauthorizedPipeAccess = true;
                Thread.Sleep(5000);
            }

            return (0);
        }

        /// <summary>
        /// Runs the notification subscription for as long as MAIN.m_NotificationThreadRun stays
        /// true. Each pass of the outer loop gets a handle, sets message mode, writes the Subscribe
        /// request once and then reads message after message in the inner loop. The first complete
        /// message must be a status ok reply; later ones are parsed as events. When the inner loop
        /// ends, the handle is closed, the thread waits MAIN.Sleep(1000) and the outer loop
        /// subscribes again. A failure to open, set the mode or write ends the method at once with
        /// -1, -2 or -3, with no further attempts.
        /// </summary>
        private static Int32 HangOnNotificationPipeInternal(string pipename, string OutText, ref string ResponseText)
        {
            string filename = BuildPipeFilenameString(pipename);
            do
            {
                // Each resubscription starts with empty text, so a message cut off by the previous
                // session's error does not leak into the next one.
                ResponseText = "";

                // Body of the last complete message, used to drop an event that exactly repeats
                // the previous one; reset on each resubscription.
                string lastineventbody = "";

                // Now open the pipe to the driver
                SafeFileHandle hpipe = GetOrCreatePipeHandle(pipename, filename);
                if (hpipe == null || hpipe.IsInvalid || hpipe.IsClosed)
                {
                    Logger.Instance.Log("HangOnNotificationPipeInternal(): CreatePipe() failed for pipe "+pipename);
                    return (-1);
                }


                // Set message-type-read mode:        
                IntPtr dwMode = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(UInt32)));
                // Same message-mode setup as the request pipe, so each event arrives as one
                // message and long ones are flagged with ERROR_MORE_DATA.
                Marshal.WriteInt32(dwMode, 0, 0x2); // PIPE_READMODE_MESSAGE
                bool blooperr = NativeMethods.SetNamedPipeHandleState(hpipe, dwMode, IntPtr.Zero, IntPtr.Zero);
                if (!blooperr)
                {
                    UInt32 tx = NativeMethods.GetLastError();
                    DEBUG.DEBUG_OUT(10, "[MITARIX]SetNamedPipeHandleState() [" + pipename + "] FAILED!" + "\n");
                    Marshal.FreeHGlobal(dwMode);
                    PIPE_HELPER.ClosePipe(ref hpipe, true);
                    Logger.Instance.Log("HangOnNotificationPipeInternal() failed: " + tx.ToString() + ", for pipe " + pipename);
                    return (-2);
                }
                Marshal.FreeHGlobal(dwMode);

                // Counts complete reads since this subscription was written, including any that
                // carried no text; only the first is treated as the subscribe confirmation.
                long nMessagesReceived = 0;

                // Write command string to pipe:
                IntPtr stringBuffer = Marshal.StringToHGlobalUni(OutText);
                Int32 cbBytesWritten = 0;
                // The Subscribe request is written only once per connection; everything after it
                // is reading.
                blooperr = NativeMethods.WriteFile(hpipe, stringBuffer, OutText.Length * 2, out cbBytesWritten, IntPtr.Zero);
                if (!blooperr)
                {
                    UInt32 tx = NativeMethods.GetLastError();
                    DEBUG.DEBUG_OUT(10, "[MITARIX]WriteFile() [" + pipename + "] FAILED! GetLastError()=" + tx.ToString() + "\n");
                    Logger.Instance.Log("HangOnNotificationPipeInternal: WriteFile, stringBuffer = " + stringBuffer.ToString() + ", failed, " + tx.ToString() + ", for pipe " + pipename);
                    Marshal.FreeHGlobal(stringBuffer);
                    PIPE_HELPER.ClosePipe(ref hpipe, true);
                    return (-3);
                }
                Marshal.FreeHGlobal(stringBuffer);

                // Read back result:            
                Int32 cbRead = DEF_PIPE_READBUFSIZE;
                IntPtr ioBuffer = Marshal.AllocHGlobal(cbRead);

                bool fPipeHandleError = false;
                // Becomes true after the first ReadFile. From then on an idle peek waits
                // MAIN.Sleep(2000) instead of 1 ms, so while waiting for events the pipe is polled
                // about every two seconds. It is declared inside the outer loop, so each
                // resubscription starts with fast polling again.
                bool fRecovery = false;

                // Wait for response...
                DEBUG.DEBUG_OUT(1, "[MITARIX]PIPE_HELPER:SendPipeMessageInternal(pipename=" + pipename + " ...) waiting for response" + "\n");
                do
                {
                    UInt32 t = 0;
                    Int32 actuallyRead = 0;

                    // PEEK pipe handle first:
                    // (because don't want to read in partial-response and therefore need to avoid synchronous read with pipe-message-type-read-mode and fPipeFinished == false) 
                    Int32 cbAvail = 0;
                    Int32 cbThisMessage = 0;
                    {
                        Int32 cbBytesReadPeek = 0;
                        bool isPeekNamedPipeSuccess = false;
                        // Unlike the request pipe, this peek loop has no attempt limit. It ends
                        // only when data arrives, the handle goes bad or
                        // MAIN.m_NotificationThreadRun turns false, so clearing that flag is how
                        // the thread is stopped.
                        while (!isPeekNamedPipeSuccess || cbBytesReadPeek == 0)
                        {
                            // Don't continue this thread if program exiting:
                            if (false == MAIN.m_NotificationThreadRun)
                            {
                                DEBUG.DEBUG_OUT(10, "[MITARIX]PEEK: N-PIPE HANDLE [" + pipename + "] m_NotificationThreadRun is false!" + "\n");
                                fPipeHandleError = true;
                                break;
                            }

                            if (hpipe == null || hpipe.IsInvalid || hpipe.IsClosed)
                            {
                                DEBUG.DEBUG_OUT(10, "[MITARIX]PEEK: BAD N-PIPE HANDLE [" + pipename + "] after send..." + "\n");
                                fPipeHandleError = true;
                                break;
                            }
                            isPeekNamedPipeSuccess = NativeMethods.PeekNamedPipe(hpipe, ioBuffer, cbRead, out cbBytesReadPeek, out cbAvail, out cbThisMessage);
                            if (!isPeekNamedPipeSuccess || cbBytesReadPeek == 0)
                            {
                                if (fRecovery)
                                {
                                    MAIN.Sleep(2000); // Longer sleep if recovering from 1st time through loop
                                }
                                else
                                {
                                    MAIN.Sleep(1);  // (always delays 1ms)
                                }
                            }
                        }
                    }

                    if (fPipeHandleError)
                    {
                        break;
                    }

                    // Double-check not thrashing against closed or invalid hpipe, or request to terminate:
                    if (hpipe == null || hpipe.IsInvalid || hpipe.IsClosed || MAIN.m_NotificationThreadRun == false)  // Double-check because many threads could be waiting on same pipe
                    {
                        DEBUG.DEBUG_OUT(10, "[MITARIX]Before Read: BAD PIPE HANDLE [" + pipename + "] after send..." + "\n");
                        fPipeHandleError = true;
                        break;
                    }

                    // Reads a chunk of the current event message; a long event arrives over
                    // several passes joined in ResponseText.
                    blooperr = NativeMethods.ReadFile(hpipe, ioBuffer, cbRead, out actuallyRead, IntPtr.Zero);
                    if (!blooperr)
                    {
                        t = NativeMethods.GetLastError();
                    }

                    // Set after the first read attempt whatever its outcome, which switches idle
                    // peeks to the two-second wait.
                    fRecovery = true;

                    if (actuallyRead > 0)
                    {
                        ResponseText += Marshal.PtrToStringUni(ioBuffer, actuallyRead / 2).TrimEnd('\0');
                    }

                    // A message counts as complete when the read succeeded, or failed with any
                    // error other than ERROR_MORE_DATA. In both cases the gathered text is handled
                    // here before the fatal-error check further down ends the session.
                    if (blooperr || t != NativeMethods.ERROR_MORE_DATA)
                    {
                        ++nMessagesReceived;

                        if (ResponseText.Length > 0)
                        {
                            DEBUG.DEBUG_OUT(10, "[MITARIX]ReadFile() [" + pipename + "] DONE getting: " + ResponseText + "\n");

                            // True only for the first complete read since the subscription was
                            // written, because the counter was incremented just above. If that
                            // reply lacks "status":"ok", fPipeHandleError is set and the loop
                            // breaks, so the handle is closed and the outer loop resubscribes a
                            // second later.
                            if (1 >= nMessagesReceived)
                            {
                                // First message should confirm CONNECTED:
                                if (false == ResponseText.Contains("\"status\":\"ok\""))
                                {
                                    DEBUG.DEBUG_OUT(10, "[MITARIX]1st Read:[" + pipename + "] [" + ResponseText + "] GOT ERROR, ABORTING THREAD...\n");
                                    fPipeHandleError = true;
                                    break;
                                }

                                // Let Software-Manager-UI know that the subscribe was successful and that we are (re)connected:
                                ExpressConnectEvent evt = null;
                                // Builds a synthetic IPC_Connected event with state true and the
                                // boot counter in evtData1, so the client learns on each connect
                                // and reconnect that the subscription is live. An exception while
                                // filling it is logged, and the event is still sent if the object
                                // itself was created.
                                try
                                {
                                    evt = new ExpressConnectEvent();
                                    evt.evtTimestamp = "NOW";
                                    evt.evtNamespace = "ExpressConnect";
                                    evt.evtCategory = "IPC_Connected";
                                    evt.evtType = "Pipe";
                                    evt.evtState = true;
                                    evt.evtData1 = MAIN.GetBootCounter().ToString();
                                }
                                catch (Exception ex1)
                                {
                                    DEBUG.DEBUG_OUT(10, "[MITARIX]EXCEPTION [" + pipename + "][" + ResponseText + "] " + ex1.Message + "\n");
                                }

                                if (null != evt)
                                {
                                    MAIN.m_NotificationClient.OnExpressConnectNotification(evt);
                                }
                            }
                            else
                            {
                                // A body identical to the previous complete message is dropped. A
                                // different one is deserialized into ExpressConnectEvent, but only
                                // when MAIN.m_NotificationClient exists.
                                if (lastineventbody != ResponseText)
                                {   
                                    // HANDLE: new event body:
                                    if (null != MAIN.m_NotificationClient)
                                    {
                                        ExpressConnectEvent evt = null;
                                        try
                                        {
                                            // A parse failure is logged and the message dropped;
                                            // the loop keeps reading the next one.
                                            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(ExpressConnectEvent));
                                            System.IO.MemoryStream s = new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(ResponseText));
                                            evt = (ExpressConnectEvent)json.ReadObject(s);
                                        }
                                        catch (Exception ex1)
                                        {
                                            DEBUG.DEBUG_OUT(10, "[MITARIX]JSON PARSER FAILED [" + pipename + "][" + ResponseText + "] " + ex1.Message + "\n");
                                        }

                                        if (null != evt)
                                        {
                                            MAIN.m_NotificationClient.OnExpressConnectNotification(evt);
                                        }
                                    }
                                }
                            }
                        }

                        // Saved and cleared after each complete message, the confirmation
                        // included, so the next read starts a new body and the first event is
                        // compared against the confirmation text.
                        lastineventbody = ResponseText;
                        ResponseText = "";
                    }

                    // Double-check not thrashing against closed or invalid hpipe:
                    if (hpipe == null || hpipe.IsInvalid || hpipe.IsClosed)
                    {
                        DEBUG.DEBUG_OUT(10, "[MITARIX]After Read: BAD PIPE HANDLE [" + pipename + "] after send..." + "\n");
                        fPipeHandleError = true;
                        break;
                    }

                    // A read that failed with anything but ERROR_MORE_DATA, for example after the
                    // server closes its end, ends the session once its text has been dispatched;
                    // the outer loop then reconnects.
                    if (!blooperr && t != NativeMethods.ERROR_MORE_DATA)
                    {
                        DEBUG.DEBUG_OUT(10, "[MITARIX]After Read: FATAL ERROR [" + pipename + "] le = " + t.ToString() + "\n");
                        fPipeHandleError = true;
                        break;
                    }
                } while (MAIN.m_NotificationThreadRun);

                Marshal.FreeHGlobal(ioBuffer);
                // The inner loop ends either through a break with fPipeHandleError set or through
                // MAIN.m_NotificationThreadRun turning false. Either way this closes the handle,
                // and the next pass of the outer loop opens a fresh one.
                PIPE_HELPER.ClosePipe(ref hpipe, fPipeHandleError || (false == MAIN.m_NotificationThreadRun));

                // Pause before resubscribing, so a service that keeps refusing the subscription is
                // retried about once a second rather than in a tight loop.
                MAIN.Sleep(1000);
            } while (MAIN.m_NotificationThreadRun);

            // Text is cleared after each complete message and at each resubscription, so reaching
            // here usually yields -4; 0 needs part of a message to be pending when the loop
            // stopped.
            if (ResponseText.Length == 0)
            {
                return (-4);
            }

            return (0);
        }


        /// <summary>
        /// Blocks for the life of the subscription. Any exception escaping the loop becomes -2 and
        /// sets MAIN.NeedToSendCurrentDirectory.
        /// </summary>
        internal static Int32 HangOnNotificationPipe(string pipename, string OutText, ref string ResponseText)
        {
            Int32 status = 0;
            try
            {
                DEBUG.DEBUG_OUT(1, "[MITARIX]PIPE_HELPER:HangOnNotificationPipe: calling HangOnNotificationPipeInternal(pipename=" + pipename + " ...)" + "\n");
                status = HangOnNotificationPipeInternal(pipename, OutText, ref ResponseText);
            }
            catch (Exception ex)
            {
                MAIN.NeedToSendCurrentDirectory = true;
                DEBUG.LogException("IOCTL_HELPER:HangOnNotificationPipe:", ex);
                status = -2;
            }
            return (status);
        }

        /// <summary>
        /// Serializes all command traffic through MAIN.ConfigWriteMutex, then tries the exchange up
        /// to three times with MAIN.Sleep(100) between tries. 0 or -1 end at once and set
        /// MAIN.NeedToSendCurrentDirectory, -4 ends at once, and -2 or -3 are retried; after three
        /// failed tries the last code is returned. Example: -3, -3, 0 returns 0 after two retries.
        /// An exception returns -2. Each exit path releases the mutex once, so any new return
        /// inside the loop must release it first.
        /// </summary>
        internal static Int32 SendPipeMessage(string pipename, string OutText, ref string ResponseText)
        {
            // WaitOne has no timeout. Because the mutex stays held through waits that can last
            // many seconds inside SendPipeMessageInternal, every other command queues behind a
            // slow one.
            MAIN.ConfigWriteMutex.WaitOne();

            Int32 status = 0;
            try
            {
                const Int32 maxTries = 3;
                for (Int32 z = 0; z < maxTries; ++z)
                {
                    DEBUG.DEBUG_OUT(1, "[MITARIX]PIPE_HELPER:SendPipeMessage: [z=" + z + "] calling SendPipeMessageInternal(pipename=" + pipename + " ...)" + "\n");
                    status = SendPipeMessageInternal(pipename, OutText, ref ResponseText);

                    // The need for re-try is to satisfy the case when the pipe is not immediately ready for us to connect
                    // (e.g. managed thread races with pipe-server thread in expressconnectd.exe).
                    // We exit from the loop if success, or an arbitrary error is reported by the server.
                    if (0 == status || -1 == status)
                    {
                        MAIN.NeedToSendCurrentDirectory = true;
                        MAIN.ConfigWriteMutex.ReleaseMutex();
                        return (status);
                    }
                    else if (-4 == status)
                    {
                        // No response
                        DEBUG.DEBUG_OUT(1, "[MITARIX]PIPE_HELPER:SendPipeMessage: [z=" + z + "] [pipename=" + pipename + "] stopping due to send success but read failure." + "\n");
                        MAIN.ConfigWriteMutex.ReleaseMutex();
                        return (status);
                    }

                    // Only statuses -2 and -3 reach this point, both from failures to set the read
                    // mode or to write.
                    Logger.Instance.Log("SendPipeMessage(): Retrying SendPipeMessageInternal() for pipe " + pipename);

                    MAIN.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                MAIN.NeedToSendCurrentDirectory = true;
                DEBUG.LogException("IOCTL_HELPER:SendPipeMessage:", ex);
                status = -2;
            }
            MAIN.ConfigWriteMutex.ReleaseMutex();
            return (status);
        }
        #endregion

        // Returns 'true' if the pipe is still subscribing.
        internal static bool HangOnNotificationPipe(int index, string guid)
        {
            // The guid and MAIN.Art() text go in raw, not through JsonStringContent, so they must
            // contain no quotes or backslashes to keep the request valid JSON. Index 2 appears as
            // "idx":2. The call returns only when the notification loop stops.
            string sendstr = "{ \"cmd\":\"Subscribe\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\" }";
            string respstr = "";
            Int32 r = HangOnNotificationPipe(PIPE_NAME_N, sendstr, ref respstr);
            // True only when the subscription loop ended with status 0, which needs pending
            // partial text at exit; errors and normal stops give false.
            if (r == 0) {return (true);} else {return (false);}
        }


        /// <summary>
        /// Writes the DWORD named "Enabled" for the adapter given by index and guid; enable true
        /// ends the request with "value":1 }. Success here is r == 0, so any non-empty reply
        /// counts, even one whose status is an error.
        /// </summary>
        internal static bool SetServiceEnable(int index, string guid, bool enable)
        {
            string sendstr = "{ \"cmd\":\"WriteRegDW\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"Enabled\", \"value\":";
            if (enable)
            {
                sendstr += "1 }";
            }
            else
            {
                sendstr += "0 }";
            }
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }


        /// <summary>
        /// Same WriteRegDW request shape as SetServiceEnable, for the value PreferPrivateNetwork;
        /// success is again r == 0, not a status check.
        /// </summary>
        internal static bool SetPreferPrivateNetwork(int index, string guid, bool enable)
        {
            string sendstr = "{ \"cmd\":\"WriteRegDW\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"PreferPrivateNetwork\", \"value\":";
            if (enable)
            {
                sendstr += "1 }";
            }
            else
            {
                sendstr += "0 }";
            }
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }

        /// <summary>
        /// WriteRegDW of LatchToPrivate as 1 or 0; success means a reply arrived, whatever it says.
        /// </summary>
        internal static bool SetLatchToPrivateNetwork(int index, string guid, bool enable)
        {
            string sendstr = "{ \"cmd\":\"WriteRegDW\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"LatchToPrivate\", \"value\":";
            if (enable)
            {
                sendstr += "1 }";
            }
            else
            {
                sendstr += "0 }";
            }
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }

        /// <summary>
        /// WriteRegDW of ForceAutoConnect as 1 or 0, judged like the other WriteRegDW setters.
        /// </summary>
        internal static bool SetForceAutoConnect(int index, string guid, bool enable)
        {
            string sendstr = "{ \"cmd\":\"WriteRegDW\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"ForceAutoConnect\", \"value\":";
            if (enable)
            {
                sendstr += "1 }";
            }
            else
            {
                sendstr += "0 }";
            }
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Sends the ulong as plain decimal with no range check, e.g. value 3 ends the request with
        /// "value":3 }. Whether the service accepts it shows only in the reply text, which this
        /// method does not inspect.
        /// </summary>
        internal static bool SetPassiveModeUlong(int index, string guid, ulong value)
        {
            string sendstr = "{ \"cmd\":\"WriteRegDW\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"PassiveSuggestMode\", \"value\":";
            sendstr += value.ToString() + " }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }

        /// <summary>
        /// WriteRegDW of ScanInterval with the caller's decimal value; true whenever any reply came
        /// back.
        /// </summary>
        internal static bool SetScanInterval(int index, string guid, ulong value)
        {
            string sendstr = "{ \"cmd\":\"WriteRegDW\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"ScanInterval\", \"value\":";
            sendstr += value.ToString() + " }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }

        /// <summary>
        /// WriteRegDW of LQCThreshold with the caller's decimal value, judged by r == 0.
        /// </summary>
        internal static bool SetLQCThreshold(int index, string guid, ulong value)
        {
            string sendstr = "{ \"cmd\":\"WriteRegDW\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"LQCThreshold\", \"value\":";
            sendstr += value.ToString() + " }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }

        /// <summary>
        /// WriteRegDW of APScoreThreshold with the caller's decimal value, judged by r == 0.
        /// </summary>
        internal static bool SetAPScoreThreshold(int index, string guid, ulong value)
        {
            string sendstr = "{ \"cmd\":\"WriteRegDW\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"APScoreThreshold\", \"value\":";
            sendstr += value.ToString() + " }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }

        /// <summary>
        /// The path is sent as Base64 of its UTF-8 bytes, so backslashes and quotes need no JSON
        /// escaping. Example: "C:" becomes "Qzo=". Success is judged by "status":"ok" in the reply,
        /// not by r.
        /// </summary>
        internal static bool SendClientDirectory(string path)
        {
            string EncodedPath = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(path));
            string sendstr = "{ \"cmd\":\"ClientDir\", \"path\":\"" + EncodedPath + "\", \"art\":\"" + MAIN.Art() + "\"}";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// With allowIndexOverride set, idx and guid come from MAIN.SelectedIndex and
        /// MAIN.SelectedGuid and the index and guid arguments are ignored. Success only needs the
        /// reply to contain "status": with any value, so an error reply still returns true.
        /// </summary>
        internal static bool SendUINoDelay(int index, string guid, bool NoDelay, bool allowIndexOverride = false)
        {
            string sendstr = "{ \"cmd\":\"UICommand\", \"art\":\"" + MAIN.Art() + "\", \"idx\":";

            if (allowIndexOverride == true)
            {
                sendstr += MAIN.SelectedIndex.ToString() + ", \"guid\":\"" + MAIN.SelectedGuid + "\", \"name\":\"NoDelay\", \"value\":";
            }
            else
            {
                sendstr += index.ToString() + ", \"guid\":\"" + guid + "\", \"name\":\"NoDelay\", \"value\":";
            }

            if (NoDelay)
            {
                sendstr += "1 }";
            }
            else
            {
                sendstr += "0 }";
            }
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":")) { return (true); } else { return (false); }
        }


        internal static bool SetAcceptAPSuggestion(int index, string guid, bool connect)
        {
            // UICommand AcceptAPSuggestion with 1 or 0; unlike SendUINoDelay, success is r == 0.
            string sendstr = "{ \"cmd\":\"UICommand\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"AcceptAPSuggestion\", \"value\":";
            if (connect)
            {
                sendstr += "1 }";
            }
            else
            {
                sendstr += "0 }";
            }
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0) { return (true); } else { return (false); }
        }

        /// <summary>
        /// The SSID is escaped with JsonStringContent because it is user-visible text that may hold
        /// quotes. Only a reply with "status":"ok" is parsed, and its bssids are copied in reply
        /// order. A parse failure, or a reply without a bssids array, is logged and returns the
        /// list as built so far.
        /// </summary>
        internal static List<string> GetBssidsForNetwork(int index, string guid, string ssid)
        {
            List<string> retval = new List<string>();
            string sendstr = "{ \"cmd\":\"UICommand\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"GetAPsForNetwork\", \"value\":\"";
            sendstr += JsonStringContent(ssid);
            sendstr += "\"}";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\""))
            {
                try
                {
                    DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(ResponseForGetBssidsForNetwork));
                    System.IO.MemoryStream s = new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(respstr));
                    ResponseForGetBssidsForNetwork respobj = (ResponseForGetBssidsForNetwork)json.ReadObject(s);

                    foreach (string bssid in respobj.bssids)
                    {
                        retval.Add(bssid);
                    }
                }
                catch (Exception ex1)
                {
                    DEBUG.DEBUG_OUT(102, "[MITARIX]PIPE_HELPER::GetBssidsForNetwork(): EXCEPTION - " + ex1.Message + ", parsing json: " + respstr+ "\n");
                }
            }
            return (retval);
        }

        /// <summary>
        /// Returns 0 when the reply contains "status":"ok", 1 for any other reply, and -1 when
        /// SendPipeMessage reported a non-zero status, so callers can tell a refusal from a failed
        /// exchange.
        /// </summary>
        internal static Int32 DeleteProfile(int index, string guid, string ssid)
        {
            string sendstr = "{ \"cmd\":\"DeleteProfile\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"ssid\":\"";
            sendstr += JsonStringContent(ssid);
            sendstr += "\" }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (r == 0)
            {
                if (respstr.Contains("\"status\":\"ok\""))
                {
                    return 0; // OK
                }
                else
                {
                    return (1); // ERROR
                }
            }
            else
            {
                return (-1); // TIMEOUT OR ACCESS
            }
        }

        // r=-1 : timeout or access
        // r=0 ok
        // r=1 : error
        // r=2 : vpn active
        // r=3 : radio disabled
        // r=4 : airplane mode
        // r=5 : adapter disabled
        internal static Int32 ConnectToAP(int index, string guid, string ssid, string bssid, string profile_xml, bool save_profile)
        {
            // Encode XML in Base64:
            byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(profile_xml);
            // Text that looks like profile XML (it contains "?xml", "<WLANProfile", or
            // "wlanprofile" in any letter case) is sent Base64-encoded. Anything else is sent as
            // given, apart from JSON escaping.
            string profile = profile_xml;
            if (profile_xml.Contains("?xml") || profile_xml.Contains("<WLANProfile") || (profile_xml.ToLower().Contains("wlanprofile") == true))
            {
                profile = Convert.ToBase64String(encodedBytes);
            }

            // Allow daemon service to set the current directory for the logs:
            string curDir = Environment.CurrentDirectory;
            // The current directory of this process, Base64 of its UTF-8 bytes, is sent in "path"
            // on every connect request.
            string SetCurrentDirectoryCommand = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(curDir));

            string sendstr = "{ \"cmd\":\"ConnectAP\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"ssid\":\"";
            sendstr += JsonStringContent(ssid);
            sendstr += "\", \"bssid\":\"";
            sendstr += JsonStringContent(bssid);
            sendstr += "\", \"profile\":\"";
            sendstr += JsonStringContent(profile);
            sendstr += "\", \"save_profile\":";
            // bool.ToString gives "True" or "False"; lowering it produces the JSON literals true
            // and false.
            sendstr += save_profile.ToString().ToLower();
            sendstr += ", \"path\":\"";
            sendstr += SetCurrentDirectoryCommand;
            sendstr += "\"";
            sendstr += " }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);

            // An ok reply returns 0 and clears MAIN.NeedToSendCurrentDirectory, undoing the true
            // that SendPipeMessage set on the same successful exchange.
            if (respstr.Contains("\"status\":\"ok\""))
            {
                if (MAIN.NeedToSendCurrentDirectory)
                {
                    MAIN.NeedToSendCurrentDirectory = false;
                }
                return 0; // OK
            }
            else
            {
                // With a reply but no ok, the reason strings are tested in order vpn, radio
                // disabled, airplane mode, adapter disabled, and the first match wins. Example:
                // {"status":"error","reason":"vpn"} returns 2. The tests are exact substrings, so
                // a reply with a space after the colon falls through to 1.
                if (r == 0)
                {
                    // Current implementation is:
                    //   "{ \"status\":\"error\", \"reason\":\"vpn\" }";
                    //   or
                    //   "{ \"status\":\"error\" }";
                    if (respstr.Contains("\"reason\":\"vpn\""))
                    {
                        return (2); // vpn
                    }
                    else if (respstr.Contains("\"reason\":\"radio disabled\""))
                    {
                        return (3); // radio
                    }
                    else if (respstr.Contains("\"reason\":\"airplane mode\""))
                    {
                        return (4); // airplane mode
                    }
                    else if (respstr.Contains("\"reason\":\"adapter disabled\""))
                    {
                        return (5); // adapter disabled
                    }
                    else
                    {
                        return (1); // ERROR
                    }
                }
                else
                {
                    return (-1); // TIMEOUT OR ACCESS
                }
            }
        }

        /// <summary>
        /// Serializes cfg with DataContractJsonSerializer, escapes its quotes and sends it as the
        /// string value ScoreCfgJson through WriteRegString. True only for a reply containing
        /// "status":"ok"; any exception is logged and gives false.
        /// </summary>
        internal static bool SaveScoreCfgToRegistry(int index, string guid, ScoreConfigParameterSet cfg)
        {
            try
            {
                DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(ScoreConfigParameterSet));
                System.IO.MemoryStream s = new System.IO.MemoryStream();
                js.WriteObject(s, cfg);
                s.Position = 0;
                System.IO.StreamReader sr = new System.IO.StreamReader(s);
                string buf = sr.ReadToEnd();
                sr.Close();

                // Every double quote gets a backslash so the whole object can sit inside the
                // quotes of "value":"...". Example: {"a":1} becomes {\"a\":1}.
                buf = buf.Replace("\"", "\\\"");

                string sendstr = "{ \"cmd\":\"WriteRegString\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"ScoreCfgJson\", \"value\":\"";
                sendstr += buf;
                sendstr += "\" }";
                string respstr = "";
                Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
                if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
            }
            catch (Exception ex1)
            {
                DEBUG.DEBUG_OUT(10, "[MITARIX]SaveScoreCfgToRegistry: EXCEPTION - " + ex1.Message + "\n");
            }
            return (false);
        }

        /// <summary>
        /// Compares pairwise by position, so the same entries in a different order count as
        /// different. Both lists must be non-null. Example: [(A,x),(B,y)] against [(B,y),(A,x)]
        /// returns true at index 0.
        /// </summary>
        internal static bool DenylistsAreDifferent(List<DenylistEntry> list1, List<DenylistEntry> list2)
        {
            if (list1.Count != list2.Count)
            {
                return (true);
            }
            for (int i = 0; i < list1.Count; i++)
            {
                if (list1[i].ssid != list2[i].ssid)
                {
                    return (true);
                }
                if (list1[i].bssid != list2[i].bssid)
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// A null list returns true without sending anything. Otherwise the entries are flattened
        /// into [ssid, bssid] pairs in list order and passed on.
        /// </summary>
        internal static bool SaveDenylistToRegistry(int index, string guid, List<DenylistEntry> list)
        {
            if (null == list)
            {
                return (true);
            }

            string[][] s2 = new string[list.Count][];
            for (int i = 0; i < list.Count; i++)
            {
                string[] p = new string[2];
                p[0] = list[i].ssid;
                p[1] = list[i].bssid;
                s2[i] = p;
            }
            if (false != SaveDenylistToRegistryInternal(index, guid, s2))
            {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Each pair's SSID goes through MAIN.ToUnicodeString while the BSSID is kept as is; every
        /// inner array must have at least two items. The serialized array of arrays is then
        /// quote-escaped, e.g. [["x","y"]] becomes [[\"x\",\"y\"]], and written as DenylistJson.
        /// </summary>
        internal static bool SaveDenylistToRegistryInternal(int index, string guid, string[][] value)
        {
            try
            {
                string[][] s = new string[value.Length][];
                for (int i = 0; i < value.Length; i++)
                {
                    string ssidUnicodeString = MAIN.ToUnicodeString(value[i][0]);
                    s[i] = new string[2] { ssidUnicodeString, value[i][1] };
                }

                DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(string[][]));
                System.IO.MemoryStream s1 = new System.IO.MemoryStream();
                js.WriteObject(s1, s);
                s1.Position = 0;
                System.IO.StreamReader sr = new System.IO.StreamReader(s1);
                string buf = sr.ReadToEnd();
                sr.Close();

                buf = buf.Replace("\"", "\\\"");

                string sendstr = "{ \"cmd\":\"WriteRegString\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"DenylistJson\", \"value\":\"";
                sendstr += buf;
                sendstr += "\" }";
                string respstr = "";
                Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
                if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
            }
            catch (Exception ex1)
            {
                DEBUG.DEBUG_OUT(10, "[MITARIX]SaveDenylistToRegistryInternal: EXCEPTION - " + ex1.Message + "\n");
            }
            return (false);
        }

        /// <summary>
        /// Takes already-serialized deny list JSON and writes it as DenylistJson. Quote escaping is
        /// skipped when the text already contains \", so both raw JSON and the escaped string from
        /// ConvertDenylistToJson can be passed without being escaped twice. Example: ["a"] becomes
        /// [\"a\"], while [\"a\"] is left as is.
        /// </summary>
        internal static bool SaveDenylistToRegistryInternal(int index, string guid, string s2)
        {
            if (!s2.Contains("\\\""))
            {
                s2 = s2.Replace("\"", "\\\"");
            }
            string sendstr = "{ \"cmd\":\"WriteRegString\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"DenylistJson\", \"value\":\"";
            sendstr += s2;
            sendstr += "\" }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Same order-sensitive, pairwise comparison as DenylistsAreDifferent, applied to allow
        /// list entries.
        /// </summary>
        internal static bool AllowlistsAreDifferent(List<AllowlistEntry> list1, List<AllowlistEntry> list2)
        {
            if (list1.Count != list2.Count)
            {
                return (true);
            }
            for (int i = 0; i < list1.Count; i++)
            {
                if (list1[i].ssid != list2[i].ssid)
                {
                    return (true);
                }
                if (list1[i].bssid != list2[i].bssid)
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Same flow as SaveDenylistToRegistry: a null list is treated as nothing to save and
        /// returns true.
        /// </summary>
        internal static bool SaveAllowlistToRegistry(int index, string guid, List<AllowlistEntry> list)
        {
            if (null == list)
            {
                return (true);
            }

            string[][] s2 = new string[list.Count][];
            for (int i = 0; i < list.Count; i++)
            {
                string[] p = new string[2];
                p[0] = list[i].ssid;
                p[1] = list[i].bssid;
                s2[i] = p;
            }
            if (false != SaveAllowlistToRegistryInternal(index, guid, s2))
            {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Same conversion as the deny list version, but the result is written under the name
        /// AllowlistJson.
        /// </summary>
        internal static bool SaveAllowlistToRegistryInternal(int index, string guid, string[][] value)
        {
            try
            {
                string[][] s = new string[value.Length][];
                for (int i = 0; i < value.Length; i++)
                {
                    string ssidUnicodeString = MAIN.ToUnicodeString(value[i][0]);
                    s[i] = new string[2] { ssidUnicodeString, value[i][1] };
                }

                DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(string[][]));
                System.IO.MemoryStream s1 = new System.IO.MemoryStream();
                js.WriteObject(s1, s);
                s1.Position = 0;
                System.IO.StreamReader sr = new System.IO.StreamReader(s1);
                string buf = sr.ReadToEnd();
                sr.Close();

                buf = buf.Replace("\"", "\\\"");

                string sendstr = "{ \"cmd\":\"WriteRegString\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"AllowlistJson\", \"value\":\"";
                sendstr += buf;
                sendstr += "\" }";
                string respstr = "";
                Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
                if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
            }
            catch (Exception ex1)
            {
                DEBUG.DEBUG_OUT(10, "[MITARIX]SaveAllowlistToRegistryInternal: EXCEPTION - " + ex1.Message + "\n");
            }
            return (false);
        }

        /// <summary>
        /// Escapes quotes only when no \" is present yet, so it accepts the already-escaped output
        /// of ConvertAllowlistToJson as well as raw JSON.
        /// </summary>
        internal static bool SaveAllowlistToRegistryInternal(int index, string guid, string s2)
        {
            if (!s2.Contains("\\\""))
            {
                s2 = s2.Replace("\"", "\\\"");
            }
            string sendstr = "{ \"cmd\":\"WriteRegString\", \"idx\":" + index.ToString() + ", \"guid\":\"" + guid + "\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"AllowlistJson\", \"value\":\"";
            sendstr += s2;
            sendstr += "\" }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Returns the quote-escaped form produced by ConvertArrayOfArrayToJson; a null list gives
        /// "[]".
        /// </summary>
        internal static string ConvertAllowlistToJson(List<AllowlistEntry> list)
        {
            if (null == list)
            {
                return ("[]");
            }
            string[][] s = new string[list.Count][];
            for (int i = 0; i < list.Count; i++)
            {
                string[] p = new string[2];
                p[0] = list[i].ssid;
                p[1] = list[i].bssid;
                s[i] = p;
            }
            return (ConvertArrayOfArrayToJson(s));
        }

        /// <summary>
        /// Deny list counterpart of ConvertAllowlistToJson, with the same null and escaping
        /// behaviour.
        /// </summary>
        internal static string ConvertDenylistToJson(List<DenylistEntry> list)
        {
            if (null == list)
            {
                return ("[]");
            }
            string[][] s = new string[list.Count][];
            for (int i = 0; i < list.Count; i++)
            {
                string[] p = new string[2];
                p[0] = list[i].ssid;
                p[1] = list[i].bssid;
                s[i] = p;
            }
            return (ConvertArrayOfArrayToJson(s));
        }

        /// <summary>
        /// Does the same SSID conversion, serialization and quote escaping as the
        /// SaveXxxToRegistryInternal methods, but returns the text instead of sending it. The
        /// fallback "[]" has no quotes, so its raw and escaped forms are the same and the string
        /// overloads accept it either way.
        /// </summary>
        internal static string ConvertArrayOfArrayToJson(string[][] value)
        {
            try
            {
                string[][] s = new string[value.Length][];
                for (int i = 0; i < value.Length; i++)
                {
                    string ssidUnicodeString = MAIN.ToUnicodeString(value[i][0]);
                    s[i] = new string[2] { ssidUnicodeString, value[i][1] };
                }

                DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(string[][]));
                System.IO.MemoryStream s1 = new System.IO.MemoryStream();
                js.WriteObject(s1, s);
                s1.Position = 0;
                System.IO.StreamReader sr = new System.IO.StreamReader(s1);
                string buf = sr.ReadToEnd();
                sr.Close();

                buf = buf.Replace("\"", "\\\"");
                return (buf);
            }
            catch (Exception ex1)
            {
                DEBUG.DEBUG_OUT(10, "[MITARIX]ConvertArrayOfArrayToJson: EXCEPTION - " + ex1.Message + "\n");
            }
            return ("[]");
        }

        /// <summary>
        /// Asks for the application log and, on an ok reply that parses, decodes the Base64 "log"
        /// field as UTF-8 into result. On every false return result keeps whatever the caller
        /// passed in.
        /// </summary>
        internal static bool GetApplicationLog(ref string result)
        {
            string sendstr = "{ \"cmd\":\"AppLog\", \"art\":\"" + MAIN.Art() + "\" }";
            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\""))
            {
                ApplicationLogResponse resp = null;
                try
                {
                    DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(ApplicationLogResponse));
                    System.IO.MemoryStream s = new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(respstr));
                    resp = (ApplicationLogResponse)json.ReadObject(s);
                }
                catch (Exception ex1)
                {
                    DEBUG.DEBUG_OUT(10, "[MITARIX]JSON PARSER FAILED [ZALROTRAPipe][" + respstr + "] " + ex1.Message + "\n");
                }

                if (null != resp)
                {
                    byte[] encodedDataAsBytes = Convert.FromBase64String(resp.log);
                    string returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes, 0, encodedDataAsBytes.Length);
                    result = returnValue;
                    return (true);
                }
            }
            return (false);
        }


        /// <summary>
        /// Both branches send value 0; the command name, EnableLBEngine or DisableLBEngine, carries
        /// the choice. Success needs "status":"ok" in the reply.
        /// </summary>
        internal static bool SetLBEnable(bool enable)
        {
            string sendstr = "";
            if (enable)
            {
                sendstr = "{ \"cmd\":\"LBCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"EnableLBEngine\", \"value\":0 }";
            }
            else
            {
                sendstr = "{ \"cmd\":\"LBCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"DisableLBEngine\", \"value\":0 }";
            }

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Sends SetLBWeightMode with the mode as a decimal number, e.g. 2 gives "value":2 }.
        /// </summary>
        internal static bool SetLBWeightMode(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"LBCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"SetLBWeightMode\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Unlike SetLBEnable, the choice travels in the value: 1 pauses and 0 resumes, under the
        /// single name SetLBPaused.
        /// </summary>
        internal static bool SetLBPaused(bool paused)
        {
            string sendstr = "";
            if (paused)
            {
                sendstr = "{ \"cmd\":\"LBCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"SetLBPaused\", \"value\":1 }";
            }
            else
            {
                sendstr = "{ \"cmd\":\"LBCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"SetLBPaused\", \"value\":0 }";
            }

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }


        /// <summary>
        /// MiscCommand RalveZa with the mode as its decimal value; true only for an ok reply.
        /// </summary>
        internal static bool SetRalveZa(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"RalveZa\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand IgnoreVPN with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetIgnoreVPN(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"IgnoreVPN\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand IDET with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetIDET(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"IDET\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Sends the given number under the name SCOREDIFFPCT with no range check; true only for an
        /// ok reply.
        /// </summary>
        internal static bool ScoreDiffPercentage(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"SCOREDIFFPCT\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Overload that, unlike SetServiceEnable(int, string, bool), carries no idx or guid and
        /// goes out as MiscCommand ServiceEnable with a free decimal value.
        /// </summary>
        internal static bool SetServiceEnable(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"ServiceEnable\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand RoamingEnabled with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetRoamingEnable(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"RoamingEnabled\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand DBWMEnable with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetDBWMEnable(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"DBWMEnable\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand RTAudioMode with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetRTAudioMode(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"RTAudioMode\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }
        
        /// <summary>
        /// MiscCommand RTAudioModeMbps with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetRTAudioModeMbps(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"RTAudioModeMbps\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Sends the budget as a decimal number under DBWMProbeMonthBudgetMB, e.g. 500 gives
        /// "value":500 }.
        /// </summary>
        internal static bool SetDBWMProbeMonthBudgetMB(ulong mb)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"DBWMProbeMonthBudgetMB\", \"value\":";
            sendstr += mb.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Runs the Diag1 command and copies the object that follows "diag": into result. Success
        /// is still judged only by "status":"ok".
        /// </summary>
        internal static bool Diag1(int mode, ref string result)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"Diag1\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            try
            {
                // The key is 7 characters long, hence the +7. Example: for
                // {"status":"ok","diag":{"a":1}}, substr is {"a":1}}, the first } is at 6, and
                // result becomes {"a":1}. A nested object is cut at its first }. With no } at all,
                // ex is -1 and result becomes "". Without "diag": in the reply, result is left
                // unchanged.
                int sx = respstr.IndexOf("\"diag\":");
                if (sx > 0)
                {
                    string substr = respstr.Substring(sx + 7);
                    int ex = substr.IndexOf("}");
                    result = substr.Substring(0, ex+1);
                }
            }
            catch (Exception ex1)
            {
                // Only an exception from the extraction replaces result with "Command failed"; a
                // missing key does not.
                DEBUG.DEBUG_OUT(102, "[MITARIX]Diag1: EXCEPTION - " + ex1.Message + "\n");
                result = "Command failed";
            }

            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// Sends the mode under the name TelemetryConnectionsCSVFileSizeMB as a decimal value; true
        /// only for an ok reply.
        /// </summary>
        internal static bool SetCacheDW(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"TelemetryConnectionsCSVFileSizeMB\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand POSTMode with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetPOSTMode(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"POSTMode\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand Survey1 with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetSurvey1(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"Survey1\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand Survey2 with the decimal mode; true only for an ok reply.
        /// </summary>
        internal static bool SetSurvey2(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"Survey2\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        /// <summary>
        /// MiscCommand Survey3 with the decimal mode. Like the other MiscCommand setters, it waits
        /// behind MAIN.ConfigWriteMutex and reports false for an error reply and for a failed
        /// exchange alike.
        /// </summary>
        internal static bool SetSurvey3(ulong mode)
        {
            string sendstr = "{ \"cmd\":\"MiscCommand\", \"art\":\"" + MAIN.Art() + "\", \"name\":\"Survey3\", \"value\":";
            sendstr += mode.ToString() + " }";

            string respstr = "";
            Int32 r = SendPipeMessage(PIPE_NAME, sendstr, ref respstr);
            if (respstr.Contains("\"status\":\"ok\"")) { return (true); } else { return (false); }
        }

        #endregion


    }
}

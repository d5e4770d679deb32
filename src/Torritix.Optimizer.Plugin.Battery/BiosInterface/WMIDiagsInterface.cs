/*
 * Reads battery data through a BIOS diagnostics WMI class by packing register-style
 * EAX/EBX/ECX/EDX byte arrays and calling its Execute method. DiagsBiosInterfaceInitialize
 * connects to the namespace in nsTorritixDiagsIntf and keeps the single instance of the class
 * named in classTorritixDiagsIntf. Both public battery methods call it lazily whenever that
 * instance or the scope is null. BatteryGetInfo and BatteryGetAnalyticsInfoBlock each build one
 * command, pre-fill a 32-byte EDX buffer with InitReturnBuffer, run ExecuteLegacyDiags and take
 * the low 16 bits of the returned EAX bytes as the status. BatteryGetAnalyticsInfo reads block 0
 * to learn the data size, then requests numbered blocks until its output array is full; failures
 * below it arrive as TorritixDiagsBiosInterfaceException and are logged and turned into false.
 */
using Torritix.Obviria.Logger;
using System;
using System.Linq;
using System.Management;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// The connection lives in instance fields. The static Instance shares one object, while
    /// objects made with the public constructor keep their own separate connection state.
    /// </summary>
    public class WMIDiagsInterface : IWMIDiagsInterface
    {

        #region Buffer Sizes
#pragma warning disable IDE1006
        /// <summary>
        /// Length of the EDX buffer for a battery info command. InitReturnBuffer requires a
        /// multiple of 8, and 32 takes four copies of its pattern.
        /// </summary>
        private const uint BatteryInfoBufferSize = 32;
        /// <summary>
        /// Length of one analytics block. Every block, including block 0 with its size header, is
        /// copied into the result in steps of this size.
        /// </summary>
        private const uint BatteryAnalyticBufSize = 32;
#pragma warning restore IDE1006
        #endregion

        #region Private Constants
        // Constants for metrics data buffer 
        private const int BattAlsysBMUSizeLoByte = 1;
        private const int BattAlsysBMUSizeHiByte = 2;

        // Diagnostic command codes and return codes
        private const int DiagCmdBatteryInfo = 0x21A3;
        /// <summary>
        /// Value placed in EAX to request an analytics block; the block number goes in the second
        /// EBX byte.
        /// </summary>
        private const int DiagCmdBatteryAnalytics = 0x26A3;
        /// <summary>
        /// Statuses are compared with the low 16 bits of the returned EAX. BatteryCheckForAnalytics
        /// needs exactly DiagRetSuccess, while the analytics block reads treat any status other
        /// than DiagRetError as usable.
        /// </summary>
        private const UInt16 DiagRetSuccess = 1;
        private const UInt16 DiagRetError = 0xFFFF;
        #endregion

        /// <summary>
        /// Logger instance for WMIDiagsInterface class
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(WMIDiagsInterface));

        /// <summary>
        /// Instance for the WMIDiagsInterface class
        /// </summary>
        private static readonly WMIDiagsInterface _inst = new WMIDiagsInterface();

        /// <summary>
        /// ManagementScope instance to handle management scope
        /// </summary>
        private System.Management.ManagementScope scopeTorritixDiagsBiosIntf = null;

        /// <summary>
        /// ConnectionOptions instance to handle connection options
        /// </summary>
        private System.Management.ConnectionOptions coMgmtScope = null;

        /// <summary>
        /// Instance of TorritixDiags Class
        /// </summary>
        private System.Management.ManagementObject instTorritixDiagsIntf = null;

        /// <summary>
        /// ObjectGetOptions instance to handle object get options for ManagementObject
        /// </summary>
        private System.Management.ObjectGetOptions ogoTorritixDiagsIntf = null;

        /// <summary>
        /// Handle to InvokeMethodOptions instance to handle invoke method options
        /// </summary>
        private System.Management.InvokeMethodOptions imoTorritixDiagsIntf = null;

        /// <summary>
        /// interface
        /// </summary>
        /// <returns></returns>
        internal static WMIDiagsInterface Instance
        {
            // _inst is created during type initialization, so this returns the same object on
            // every call.
            get
            {
                if (_inst != null)
                {
                    return _inst;
                }
                return null;
            }
        }
        /// <summary>
        /// Public and writable: a different namespace or class name set here takes effect on the
        /// next DiagsBiosInterfaceInitialize call.
        /// </summary>
        public string nsTorritixDiagsIntf = "root\\dcim\\sysman\\diagnostics";

        public string classTorritixDiagsIntf = "LegacyDiags";

        /// <summary>
        /// WMIDiagsInterface Constructor
        /// </summary>
        public WMIDiagsInterface()
        {
        }

        /// <summary>
        /// Initialize the interface to the TorritixDiags class object and required instances
        /// </summary>
        /// <returns></returns>
        public bool DiagsBiosInterfaceInitialize()
        {
            try
            {
                // An infinite timeout lets the class lookup wait as long as WMI takes.
                ogoTorritixDiagsIntf = new System.Management.ObjectGetOptions()
                {
                    Context = null,
                    Timeout = System.TimeSpan.MaxValue,
                    UseAmendedQualifiers = false
                };
                imoTorritixDiagsIntf = new InvokeMethodOptions()
                {
                    Context = null,
                    Timeout = System.TimeSpan.MaxValue
                };
                // PacketPrivacy encrypts the WMI traffic, and Impersonate runs the calls with the
                // caller's identity.
                coMgmtScope = new System.Management.ConnectionOptions()
                {
                    Authentication = System.Management.AuthenticationLevel.PacketPrivacy,
                    Impersonation = System.Management.ImpersonationLevel.Impersonate
                };
                scopeTorritixDiagsBiosIntf = new System.Management.ManagementScope(nsTorritixDiagsIntf, coMgmtScope);
                scopeTorritixDiagsBiosIntf.Connect();  //Connecting wmi in local machine

                //TorritixDiags instance
                ManagementPath mpath = new ManagementPath(classTorritixDiagsIntf);
                ManagementClass classTorritixDiagsIntfInst = new ManagementClass(scopeTorritixDiagsBiosIntf, mpath, ogoTorritixDiagsIntf);
                ManagementObjectCollection oMOC = classTorritixDiagsIntfInst.GetInstances();

                // Exactly one instance is accepted. Zero or several leave instTorritixDiagsIntf
                // unchanged and return false.
                if (oMOC.Count == 1)
                {
                    instTorritixDiagsIntf = oMOC.OfType<ManagementObject>().First();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("BiosBatteryInterface: DiagsBiosInterfaceInitialize method Exception", ex);
                // Any connection or query failure is logged and reported as false rather than
                // thrown.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uninitialized the DiagsBios Interface for WMI Interface
        /// </summary>
        public void DiagsBiosIntefaceUninitialize()
        {
            // Clearing these makes the next BatteryCheckForAnalytics or BatteryGetAnalyticsInfo
            // call reconnect, because both test these fields for null.
            instTorritixDiagsIntf = null;
            scopeTorritixDiagsBiosIntf = null;
        }

        /// <summary>
        /// check analytics are on or off in bios.
        /// </summary>
        /// <param name="locBatt">e.g. 1=main, 2=bay</param>
        /// <returns></returns>
        public bool BatteryCheckForAnalytics(byte locBatt)
        {
            try
            {
                // Lazy connect: if either field is null, a full re-initialization runs before any
                // command is sent.
                if ((instTorritixDiagsIntf == null) || (scopeTorritixDiagsBiosIntf == null))
                {
                    if (DiagsBiosInterfaceInitialize() == false)
                    {
                        _Logger.Error("BiosBatteryInterface: Unable to initialize Diags Bios Interface");
                        return false;
                    }
                }

                // Get battery information and check analytics are on or off in bios
                if (BatteryGetInfo(locBatt, (byte)BatteryInfoFunction.BatteryAnalytics) != DiagRetSuccess)
                {
                    // Only a status equal to DiagRetSuccess counts as analytics being on. The EDX
                    // data returned by the call is not examined.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from BatteryGetInfo, such as a rejected buffer length or a failed WMI
                // call, end here as a logged false.
                _Logger.Error("BiosBatteryInterface: BatteryCheckForAnalytics method Exception", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get Battery analytics info
        /// </summary>
        /// <param name="locBatt">e.g. 1=main, 2=bay</param>
        /// <param name="BMUData"></param>
        /// <returns></returns>
        public bool BatteryGetAnalyticsInfo(byte locBatt, out byte[] BMUData)
        {
            // Cleared first so that every false return leaves the caller with null.
            BMUData = null;
            const byte FIRST_BLOCK = 0;

            byte[] Buffer = null;
            try
            {
                if ((instTorritixDiagsIntf == null) || (scopeTorritixDiagsBiosIntf == null))
                {
                    if (DiagsBiosInterfaceInitialize() == false)
                    {
                        _Logger.Error("BiosBatteryInterface: Unable to initialize Diags Bios Interface");
                        return false;
                    }
                }

                // Get Battery analytics Size
                if (BatteryGetAnalyticsInfoBlock(locBatt, FIRST_BLOCK, out Buffer) == DiagRetError)
                {
                    // Only DiagRetError stops here. Any other status leaves Buffer holding the
                    // returned 32 bytes, so indexing it below is valid.
                    return false;
                }
                // The data size is a 16-bit little-endian value, with the low byte at index 1 and
                // the high byte at index 2 of block 0. For example, bytes 0x64 and 0x00 give 100.
                int BatteryAnalyticsSize = (Buffer[BattAlsysBMUSizeHiByte] << 8 | Buffer[BattAlsysBMUSizeLoByte]);

                // Verify Battery analytics Size greter the 0 
                if (BatteryAnalyticsSize == 0)
                {
                    // A zero size means there is nothing to fetch, and BMUData stays null.
                    return false;
                }

                // Create array to save the Battery analytics info
                int BufferCount = 1;
                // The block count is one for block 0 plus the size divided by 29, rounded up. A
                // size of 100 gives 1 + 3 + 1 = 5 blocks (160 bytes); a size of 58 gives 1 + 2 = 3
                // blocks (96 bytes).
                BufferCount += BatteryAnalyticsSize / 29;
                if (BatteryAnalyticsSize % 29 != 0)
                {
                    BufferCount++;
                }
                int MaxBufferSize = BufferCount * (int)BatteryAnalyticBufSize;
                // Whole 32-byte blocks are stored as returned, so the array keeps block 0's size
                // header and every other byte of each block, not just the data.
                BMUData = new byte[MaxBufferSize];

                // Copy first battery analytic block
                int idx = 0;
                // Block 0 was already fetched to read the size, so it is copied rather than
                // requested again.
                Array.Copy(Buffer, 0, BMUData, idx, (int)BatteryAnalyticBufSize);
                idx += (int)BatteryAnalyticBufSize;

                // Loop to get complete analytics data
                byte curBlock = 1;
                // Each pass adds exactly 32 bytes, so the loop makes BufferCount - 1 further
                // requests, numbered from 1 upward.
                while (idx < MaxBufferSize)
                {
                    if (BatteryGetAnalyticsInfoBlock(locBatt, curBlock, out Buffer) != DiagRetError)
                    {
                        Array.Copy(Buffer, 0, BMUData, idx, (int)BatteryAnalyticBufSize);
                        idx += (int)BatteryAnalyticBufSize;
                    }
                    else
                    {
                        // A failed block discards everything collected so far; no partial result
                        // is returned.
                        BMUData = null;
                        return false;
                    }
                    curBlock++;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("BiosBatteryInterface: BatteryGetAnalyticsInfo method Exception", ex);
                BMUData = null;
                return false;
            }

            return true;
        }
        #region Private Methods

        /// <summary>
        /// initialize byte array tobe used for return buffer
        /// </summary>
        /// <param name="valBuffer"></param>
        private void InitReturnBuffer(byte[] valBuffer)
        {
            // The loop below writes eight bytes per pass. A length below 8 or not a multiple of 8
            // would run past the end, so it is rejected first.
            int bufferLength = (valBuffer.Count());
            if ((bufferLength < 8) || (bufferLength % 8) != 0)
            {
                _Logger.Error("BiosBatteryInterface: InitReturnBuffer: Invalid return buffer length");
                throw new TorritixDiagsBiosInterfaceException("InitReturnBuffer: Invalid return buffer length");
            }

            int i = 0;
            while (i < bufferLength)
            {
                // Fills the whole buffer with a repeating eight-character ASCII pattern before it
                // is sent as EDX.
                valBuffer[i++] = (byte)'D';
                valBuffer[i++] = (byte)'E';
                valBuffer[i++] = (byte)'L';
                valBuffer[i++] = (byte)'L';
                valBuffer[i++] = (byte)'D';
                valBuffer[i++] = (byte)'I';
                valBuffer[i++] = (byte)'A';
                valBuffer[i++] = (byte)'G';
            }
        }

        /// <summary>
        /// Get battery info from Bios Diagnostic Interface
        /// </summary>
        /// <param name="locBatt">e.g. 1=main, 2=bay</param>
        /// <param name="funcBatt"></param>
        /// <returns></returns>
        private UInt16 BatteryGetInfo(byte locBatt, byte funcBatt)
        {
            UInt16 CmdStatus = DiagRetError;
            try
            {
                // Each register is passed as a length plus a byte array. EAX, EBX and ECX are 4
                // bytes each; EDX is the 32-byte data buffer.
                uint EAXLength = 4;
                uint EBXLength = 4;
                uint ECXLength = 4;
                uint EDXLength = BatteryInfoBufferSize;
                // BitConverter writes the command code as 4 bytes in the machine's byte order.
                byte[] EAXVal = BitConverter.GetBytes(DiagCmdBatteryInfo);
                // EBX carries the battery location in byte 0 and a BatteryInfoFunction code in
                // byte 1. For example, location 1 with BatteryAnalytics (0x2D) gives bytes 01 2D
                // 00 00.
                byte[] EBXVal = new byte[] { locBatt, funcBatt, 0, 0 };
                // ECX tells the callee how many bytes the EDX buffer holds.
                byte[] ECXVal = BitConverter.GetBytes(BatteryInfoBufferSize);
                byte[] EDXVal = new byte[BatteryInfoBufferSize];
                InitReturnBuffer(EDXVal);

                //invoke the wmi method to execute the command
                ExecuteLegacyDiags(EAXLength, ref EAXVal, EBXLength, ref EBXVal, ECXLength, ref ECXVal, EDXLength, ref EDXVal);
                // The status is the low 16 bits of the EAX bytes after the call. This method does
                // not use the returned EDX contents.
                CmdStatus = BitConverter.ToUInt16(EAXVal, 0);
            }
            catch (Exception ex)
            {
                _Logger.Error("BiosBatteryInterface: BatteryGetInfo method Exception", ex);
                // Wrapping keeps the original exception as InnerException, which the public
                // callers then log.
                throw new TorritixDiagsBiosInterfaceException("BatteryGetInfo method failed with exception", ex);
            }

            return CmdStatus;
        }

        /// <summary>
        ///  Get battery analytics info from Bios Diagnostic Interface
        /// </summary>
        /// <param name="locBatt">e.g. 1=main, 2=bay</param>
        /// <param name="reqBlock"></param>
        /// <param name="Buffer"></param>
        /// <returns></returns>
        private UInt16 BatteryGetAnalyticsInfoBlock(byte locBatt, byte reqBlock, out byte[] Buffer)
        {
            UInt16 CmdStatus = DiagRetError;

            Buffer = null;
            try
            {
                uint EAXLength = 4;
                uint EBXLength = 4;
                uint ECXLength = 4;
                uint EDXLength = BatteryAnalyticBufSize;
                byte[] EAXVal = BitConverter.GetBytes(DiagCmdBatteryAnalytics);
                // EBX holds the battery location in byte 0 and the requested block number in byte
                // 1.
                byte[] EBXVal = new byte[] { locBatt, reqBlock, 0, 0 };
                byte[] ECXVal = BitConverter.GetBytes(BatteryAnalyticBufSize);
                byte[] EDXVal = new byte[BatteryAnalyticBufSize];
                InitReturnBuffer(EDXVal);

                //invoke the wmi method to execute the command
                ExecuteLegacyDiags(EAXLength, ref EAXVal, EBXLength, ref EBXVal, ECXLength, ref ECXVal, EDXLength, ref EDXVal);
                CmdStatus = BitConverter.ToUInt16(EAXVal, 0);
                // Buffer stays null on DiagRetError, which is why callers test the status before
                // indexing it.
                if (CmdStatus != DiagRetError)
                {
                    Buffer = EDXVal;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("BiosBatteryInterface: BatteryGetAnalyticsInfoBlock method Exception", ex);
                throw new TorritixDiagsBiosInterfaceException("BatteryGetAnalyticsInfoBlock method failed with exception", ex);
            }

            return CmdStatus;
        }

        /// <summary>
        /// Invokes specific named method of the object.
        /// </summary>
        /// <param name="EAXLen"></param>
        /// <param name="EAXVal"></param>
        /// <param name="EBXLen"></param>
        /// <param name="EBXVal"></param>
        /// <param name="ECXLen"></param>
        /// <param name="ECXVal"></param>
        /// <param name="EDXLen"></param>
        /// <param name="EDXVal"></param>
        private void ExecuteLegacyDiags(uint EAXLen, ref byte[] EAXVal,
                                        uint EBXLen, ref byte[] EBXVal,
                                        uint ECXLen, ref byte[] ECXVal,
                                        uint EDXLen, ref byte[] EDXVal)
        {
            ManagementBaseObject inParams = null;
            ManagementBaseObject outParams = null;

            try
            {
                // Commands can only run after a successful initialize; without one, this throws.
                if (instTorritixDiagsIntf == null)
                {
                    _Logger.Error("BiosBatteryInterface: ExecuteLegacyDiags: Connect to WMI instance is not valid");
                    throw new TorritixDiagsBiosInterfaceException("ExecuteLegacyDiags: Connect to WMI instance is not valid.");
                }

                // Get instance of an input param
                inParams = instTorritixDiagsIntf.GetMethodParameters("Execute");

                // Fill in input parameter values
                inParams["EaxLen"] = EAXLen;
                // The eight register parameters are set by name and must match the parameter names
                // of the class's Execute method.
                inParams["EaxVal"] = EAXVal;
                inParams["EbxLen"] = EBXLen;
                inParams["EbxVal"] = EBXVal;
                inParams["EcxLen"] = ECXLen;
                inParams["EcxVal"] = ECXVal;
                inParams["EdxLen"] = EDXLen;
                inParams["EdxVal"] = EDXVal;

                //Invoke the WMI method.
                outParams = instTorritixDiagsIntf.InvokeMethod("Execute", inParams, null);

                // Retrieve parameters
                if (outParams != null)
                {
                    // The ref arrays are replaced with the returned ones, so callers read results
                    // from their own variables. When outParams is null, the arrays keep what was
                    // sent.
                    EAXVal = (byte[])outParams["EaxVal"];
                    EBXVal = (byte[])outParams["EbxVal"];
                    ECXVal = (byte[])outParams["EcxVal"];
                    EDXVal = (byte[])outParams["EdxVal"];
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("BiosBatteryInterface: ExecuteLegacyDiags method Exception", ex);
                throw new TorritixDiagsBiosInterfaceException("ExecuteLegacyDiags method failed with exception", ex);
            }
        }

        #endregion
    }
}

/*
 * Sends class/select commands to the BIOS through the BFn WMI class in root\wmi, passing a packed
 * byte buffer inside a BDat instance to DoBFn and reading back a buffer of the same form.
 * InterfaceInitialize first checks an SMBIOS flag bit for WMI-ACPI support. Only when that bit is
 * set does it connect, read the WMI_Query QDATA bytes for a signature, a flag word and the BDat
 * size, and keep the single BFn instance and the BDat class. The battery methods build a
 * DACmdWmiBuffer from a 36-byte DACmdBuffer header, an argument-attribute word, a length word and
 * a signature-filled return area. They serialize it to BDatSize bytes, send it through
 * InvokeTorritixBiosCmd, and read the return code from cbRes1 and results from cbRes2 to cbRes4.
 */
using Torritix.Obviria.Logger;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// Connection objects, support flags and BDatSize live in instance fields. Instance returns one
    /// shared object created at type initialization.
    /// </summary>
    public class WmiDACmdsInterface : IWmiDACmdsInterface
    {
        /// <summary>
        /// WMI namespace for BIOS method calls.
        /// </summary>
        private const string nsTorritixWmiBiosIntf = "root\\wmi";

        /// <summary>
        /// WMI query class name
        /// </summary>
        private const string pathClsWMIQry = "WMI_Query";
        /// <summary>
        /// BDat class for DACI interface
        /// </summary>
        private const string pathClsBDat = "BDat";
        /// <summary>
        /// BFn class for DACI interface
        /// </summary>
        private const string pathClsBFn = "BFn";

        /// <summary>
        /// Physical size of the BDat buffer
        /// </summary>
        public int BDatSize;

        /// <summary>
        /// Logger instance for WmiDACmdsInterface class
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(WmiDACmdsInterface));

        /// <summary>
        /// Instance for the WmiDACmdsInterface class
        /// </summary>
        private static readonly WmiDACmdsInterface _inst = new WmiDACmdsInterface();

        /// <summary>
        /// ManagementScope instance to handle management scope
        /// </summary>
        private System.Management.ManagementScope scopeTorritixWmiBiosIntf = null;

        /// <summary>
        /// ConnectionOptions instance to handle connection options
        /// </summary>
        private System.Management.ConnectionOptions coMgmtScope = null;

        /// <summary>
        /// Instance of the BFn class
        /// </summary>
        private ManagementObject objBFnInst = null;

        /// <summary>
        /// BDat class instance
        /// </summary>
        private ManagementClass clsBDat = null;

        /// <summary>
        /// ObjectGetOptions instance to handle object get options for ManagementObject
        /// </summary>
        private System.Management.ObjectGetOptions ogoTorritixWmiBiosIntf = null;

        /// <summary>
        /// Handle to InvokeMethodOptions instance to handle invoke method options
        /// </summary>
        private System.Management.InvokeMethodOptions imoTorritixWmiBiosIntf = null;

        /// <summary>
        /// Namespace and interface name
        /// </summary>
        private static readonly ManagementPath mpathWMIQry = new ManagementPath(pathClsWMIQry);
        /// <summary>
        /// Class paths are relative, so each is resolved against the root\wmi scope when its
        /// ManagementClass is built.
        /// </summary>
        private static readonly ManagementPath mpathBDat = new ManagementPath(pathClsBDat);
        private static readonly ManagementPath mpathBFn = new ManagementPath(pathClsBFn);

        /// <summary>
        /// True if WMI DAC is supported
        /// </summary>
        private bool WmiAcpiSupported = false;
        /// <summary>
        /// Set only when QDATA carries the expected signature, a flag word of 1 and a nonzero BDat
        /// size. InvokeTorritixBiosCmd re-initializes while this is false.
        /// </summary>
        private bool WmiDaciSupported = false;

        /// <summary>
        /// interface
        /// </summary>
        /// <returns></returns>
        public static WmiDACmdsInterface Instance { get { return _inst; } }

        /// <summary>
        /// WmiDACmdsInterface Constructor
        /// </summary>
        public WmiDACmdsInterface()
        {
        }

        /// <summary>
        /// Initialize the interface to the BFn and BDat class objects and required instances
        /// </summary>
        /// <returns></returns>
        public bool InterfaceInitialize()
        {
            try
            {
                // The SMBIOS table is enumerated again on each initialize before the flags record
                // is looked up.
                SMBiosTableReader smbios = SMBiosTableReader.Instance;
                smbios.EnumerateSMBiosRecords();
                IReadOnlyCollection<SMBiosRecord> records = null;
                records = smbios.GetRecordsOfTypeID(SMBIOSRecordType.MiscBiosFlags);
                // Exactly one flags record is required. With none or several, WMI-ACPI support is
                // not set.
                if (records != null && records.Count == 1)
                {
                    var record = records.OfType<SMBiosRecord>().First();
                    var recordData = SMBiosMiscBiosFlags.GetObj(record.RecordData);
                    // Bit 1 (mask 0x02) of Flags0 is what enables the WMI connection below.
                    if ((recordData.Flags0 & 0x02) == 0x02)
                    {
                        WmiAcpiSupported = true;
                    }
                }
                // When the flag is clear, nothing is connected, the WMI fields keep their previous
                // values, and the method still returns true.
                if (WmiAcpiSupported)
                {
                    ogoTorritixWmiBiosIntf = new System.Management.ObjectGetOptions()
                    {
                        Context = null,
                        Timeout = System.TimeSpan.MaxValue,
                        UseAmendedQualifiers = false
                    };
                    imoTorritixWmiBiosIntf = new InvokeMethodOptions()
                    {
                        Context = null,
                        Timeout = System.TimeSpan.MaxValue
                    };
                    // PacketPrivacy encrypts the WMI traffic, and Impersonate runs the calls as
                    // the caller.
                    coMgmtScope = new System.Management.ConnectionOptions()
                    {
                        Authentication = System.Management.AuthenticationLevel.PacketPrivacy,
                        Impersonation = System.Management.ImpersonationLevel.Impersonate
                    };
                    scopeTorritixWmiBiosIntf = new System.Management.ManagementScope(nsTorritixWmiBiosIntf, coMgmtScope);
                    scopeTorritixWmiBiosIntf.Connect();  //Connecting wmi in local machine

                    //wmi query
                    ManagementObject queryObj = null;
                    ManagementClass clsWmiQry = new ManagementClass(scopeTorritixWmiBiosIntf, mpathWMIQry, ogoTorritixWmiBiosIntf);
                    ManagementObjectCollection qryCollection = clsWmiQry.GetInstances();
                    // Any instance count other than one throws. The catch below logs it and
                    // returns false.
                    if (qryCollection.Count == 1)
                    {
                        queryObj = qryCollection.OfType<ManagementObject>().First();
                    }
                    else
                    {
                        _Logger.Error("DACmdWmiBuffer: InterfaceInitialize: More than one WMI_Query inst on system");
                        throw new WmiDACmdsInterfaceException("InterfaceInitialize: More than one WMI_Query inst on system");
                    }

                    //get DACI supported and buffer size
                    if (queryObj != null)
                    {
                        // QDATA is an embedded object whose Bytes property holds the raw query
                        // data.
                        ManagementBaseObject qdata = (ManagementBaseObject)queryObj["QDATA"];
                        if (qdata != null)
                        {
                            // The stream is opened read-only, and its first 16 bytes are read as
                            // four little-endian 32-bit values.
                            using (MemoryStream memStream = new MemoryStream((byte[])qdata["Bytes"], false))
                            using (BinaryReader reader = new BinaryReader(memStream))
                            {
                                //Expected BIOS WMI signature
                                const uint SignatureLow = 0x4C4C4544;
                                const uint SignatureHigh = 0x494D5720;
                                uint signatureLow = reader.ReadUInt32();
                                uint signatureHigh = reader.ReadUInt32();
                                var flags0 = reader.ReadUInt32();
                                // BDatSize fixes the length of every serialized command.
                                // GetByteArray allocates exactly this many bytes, and a command
                                // longer than that cannot be copied into it.
                                BDatSize = reader.ReadInt32();

                                //check for DACI is present
                                WmiDaciSupported = signatureLow == SignatureLow && signatureHigh == SignatureHigh && flags0 == 1 && BDatSize != 0;
                            }
                        }
                    }

                    //BFn instance
                    ManagementClass clsWmiBFn = new ManagementClass(scopeTorritixWmiBiosIntf, mpathBFn, ogoTorritixWmiBiosIntf);
                    ManagementObjectCollection instcollection = clsWmiBFn.GetInstances();
                    // As with WMI_Query, exactly one BFn instance is needed to invoke DoBFn.
                    if (instcollection.Count == 1)
                    {
                        objBFnInst = instcollection.OfType<ManagementObject>().First();
                    }
                    else
                    {
                        _Logger.Error("DACmdWmiBuffer: InterfaceInitialize: More than one BFn inst on system");
                        throw new WmiDACmdsInterfaceException("InterfaceInitialize: More than one BFn inst on system");
                    }

                    //BDat instance
                    clsBDat = new ManagementClass(scopeTorritixWmiBiosIntf, mpathBDat, ogoTorritixWmiBiosIntf);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("DACmdWmiBuffer: InterfaceInitialize method Exception", ex);
                // Every exception here, including the count checks above, becomes a logged false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Dropping these objects makes the next InvokeTorritixBiosCmd call run InterfaceInitialize
        /// again. WmiDaciSupported and BDatSize keep their values.
        /// </summary>
        public void UninterfaceInitialize()
        {
            clsBDat = null;
            objBFnInst = null;
            scopeTorritixWmiBiosIntf = null;
        }

        /// <summary>
        /// initialize byte array tobe used for return buffer
        /// </summary>
        /// <param name="structureSize"></param>
        /// <returns></returns>
        internal byte[] InitReturnBuffer(uint structureSize)
        {
            try
            {
                //return buffer should be large enough to hold struct size first + the return buffer data (size) + signature
                uint returnBufferSize = structureSize + 4;
                // For example, a structure size of 32 gives a 36-byte buffer: 4 bytes of size
                // followed by eight copies of the pattern.
                byte[] Buffer = new byte[returnBufferSize];

                // The loop writes four bytes per pass starting at offset 4, so the total must be
                // at least 8 and a multiple of 4. That means structureSize must itself be a
                // nonzero multiple of 4.
                if (returnBufferSize < 8 || (returnBufferSize % 4) != 0)
                {
                    _Logger.Error("DACmdWmiBuffer: InitReturnBuffer: Invalid return buffer length");
                    throw new TorritixDiagsBiosInterfaceException("InitReturnBuffer: Invalid return buffer length");
                }

                // Copy the structure size.
                Array.Copy(BitConverter.GetBytes(structureSize), Buffer, 4);

                // Bytes 0 to 3 hold the structure size in the machine's byte order, and the
                // pattern fills everything after them.
                uint i = 4;
                // Fill the rest of the buffer with the signature
                while (i < returnBufferSize)
                {
                    // A four-character ASCII filler is repeated across the return area.
                    Buffer[i++] = (byte)'D';
                    Buffer[i++] = (byte)'S';
                    Buffer[i++] = (byte)'C';
                    Buffer[i++] = (byte)'I';
                }

                return Buffer;
            }
            catch (Exception ex)
            {
                _Logger.Error("DACmdWmiBuffer: InitReturnBuffer method failed with exception", ex);
                // The length check's own exception is wrapped here too, because it is thrown
                // inside this try.
                throw new TorritixDiagsBiosInterfaceException("InitReturnBuffer method failed with exception", ex);
            }
        }

        /// <summary>
        /// Get battery properties
        /// </summary>
        /// <param name="locBatt">e.g. 1=main, 2=bay</param>
        /// <returns></returns>
        public BatteryProperties BatteryGetProperties(byte locBatt)
        {
            // Stays null when the response is empty or the return code is not success, so callers
            // must check for null.
            BatteryProperties BatteryProperties = null;

            try
            {
                // The return area is sized from the marshaled AdvanceBatteryConfig, plus the
                // 4-byte size prefix that InitReturnBuffer adds.
                uint BatteryStructSize = (uint)Marshal.SizeOf(typeof(AdvanceBatteryConfig));
                //Command_buffer 
                byte[] ReturnBuffer = InitReturnBuffer(BatteryStructSize);

                // Arg1 packs 0x03 in the low byte and the battery location in the next byte, so
                // locBatt 1 gives 0x00000103.
                uint Arg1 = BitConverter.ToUInt32(new byte[] { 0x03, locBatt, 0, 0 }, 0);
                // Arg2 carries the offset of the return area inside the serialized buffer, and
                // Arg2IsPtr flags that argument.
                DACmdWmiBuffer Properties = new DACmdWmiBuffer(
                        (ushort)DACmdClassType.BatteryInformationClass, // ClassType
                        (ushort)DACmdBatteryInformation.SelectGetBatteryInformation, // Select
                        ReturnBuffer, // Command Buffer
                        ArgAttribs: DACmdArgAttribs.Arg2IsPtr, // Arg Attribs
                        arg1: Arg1,
                        arg2: (uint)DACmdWmiBuffer.BufferOffset); // remainder buffer length

                // BDatSize is read while the argument is built, before InvokeTorritixBiosCmd can
                // run InterfaceInitialize. A prior successful initialize is therefore needed for
                // the buffer to get its full length.
                byte[] response = InvokeTorritixBiosCmd(Properties.GetByteArray(BDatSize));

                // GetReturnCode reads cbRes1, the int at byte offset 20 of the response. Only
                // ReturnSuccess leads to parsing.
                if (response != null &&
                    response.Length != 0 &&
                    (Properties.GetReturnCode(response) == (int)DACmdReturnCode.ReturnSuccess)) // Success
                {
                    // Request succeeded.  Parse out the return values.

                    // Cast the bytes to a struct
                    DACmdWmiBuffer returnedProperties = Properties.GetObj(response);
                    // cbRes2 holds the mode, start limit and stop limit in its three low bytes.
                    // For example, 0x00503202 gives mode 2, start 50 (0x32) and stop 80 (0x50).
                    var state = BitConverter.GetBytes(returnedProperties.CmdBuffer.cbRes2);
                    // From its low byte up, cbRes4 holds the allowed start limit, the allowed stop
                    // limit, the dead-band granularity and the battery location.
                    var startStopLimits = BitConverter.GetBytes(returnedProperties.CmdBuffer.cbRes4);

                    BatteryProperties = new BatteryProperties();
                    BatteryProperties.ChargingMode = (ChargingModes)state[0];
                    BatteryProperties.CurrentStartChargeLimit = state[1];
                    BatteryProperties.CurrentStopChargeLimit = state[2];

                    // cbRes3 is cast straight to BatteryCapability, so bits that have no name
                    // there are kept in the value.
                    BatteryProperties.ChargingCapability = (BatteryCapability)returnedProperties.CmdBuffer.cbRes3;

                    BatteryProperties.AllowStartRangeLimit = startStopLimits[0];
                    BatteryProperties.AllowStopRangeLimit = startStopLimits[1];
                    BatteryProperties.DeadBandGranularity = startStopLimits[2];
                    BatteryProperties.BatteryLocation = startStopLimits[3];
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("DACmdWmiBuffer: BatteryGetProperties method Exception", ex);
                // Any failure, including a WmiDACmdsInterfaceException from InvokeTorritixBiosCmd,
                // is rethrown here rather than returned as null.
                throw new TorritixDiagsBiosInterfaceException("BatteryGetProperties method failed with exception", ex);
            }

            return BatteryProperties;
        }

        /// <summary>
        /// Set the battery charging mode
        /// </summary>
        /// <param name="locBatt">e.g. 1=main, 2=bay</param>
        /// <param name="NewMode"></param>
        /// <param name="NewStartChargeLimit"></param>
        /// <param name="NewStopChargeLimit"></param>
        /// <returns></returns>
        public bool BatterySetChargingMode(byte locBatt,
                                           ChargingModes NewMode,
                                           byte NewStartChargeLimit,
                                           byte NewStopChargeLimit)
        {
            bool CommandResult = false;

            try
            {
                uint BatteryStructSize = (uint)Marshal.SizeOf(typeof(AdvanceBatteryConfig));
                //Command_buffer 
                byte[] ReturnBuffer = InitReturnBuffer(BatteryStructSize);
                 
                // Arg1 packs 0x00 and the battery location, so locBatt 1 gives 0x00000100.
                uint Arg1 = BitConverter.ToUInt32(new byte[] { 0x00, locBatt, 0, 0 }, 0);
                // Arg2 packs the mode, start limit and stop limit from the low byte up. A mode
                // value of 2 with limits 50 and 80 gives 0x00503202.
                uint Arg2 = BitConverter.ToUInt32(new byte[] { (byte)NewMode, NewStartChargeLimit, NewStopChargeLimit, 0 }, 0);
                // Here the return-area offset moves to Arg3, flagged by Arg3IsPtr, because Arg2
                // carries the new settings.
                DACmdWmiBuffer SetStartStopThreshold = new DACmdWmiBuffer(
                        (ushort)DACmdClassType.BatteryInformationClass, // ClassType
                        (ushort)DACmdBatteryInformation.SelectConfigureAdvancedLifecycleSettings, // Select
                        ReturnBuffer, // Command Buffer
                        ArgAttribs: DACmdArgAttribs.Arg3IsPtr, // Arg Attribs
                        arg1: Arg1,
                        arg2: Arg2,
                        arg3: (uint)DACmdWmiBuffer.BufferOffset); // remainder buffer length

                byte[] response = InvokeTorritixBiosCmd(SetStartStopThreshold.GetByteArray(BDatSize));

                // A null or empty response is logged and reported as false; only exceptions
                // propagate.
                if (response != null && response.Length != 0)
                {
                    int returnCode = SetStartStopThreshold.GetReturnCode(response);
                    if (returnCode == (int)DACmdReturnCode.ReturnSuccess) // Success
                    {
                        CommandResult = true;
                    }
                    else
                    {
                        // The numeric return code is logged, so a rejected command can be told
                        // apart from an empty response.
                        _Logger.Error(string.Format("{0}: Failed return code: {1}", "InvokeTorritixBiosCmd", returnCode));
                    }
                }
                else
                {
                    _Logger.Error("InvokeTorritixBiosCmd: Unable to get command buffer");
                }

                return CommandResult;
            }
            catch (Exception ex)
            {
                _Logger.Error("DACmdWmiBuffer: BatterySetChargingMode method Exception", ex);
                throw new TorritixDiagsBiosInterfaceException("BatterySetChargingMode method failed with exception", ex);
            }
        }

        /// <summary>
        /// Invokes specific named method of the object.
        /// </summary>
        /// <param name="WmiBuffer"></param>
        /// <returns>The result from the method</returns>
        private byte[] InvokeTorritixBiosCmd(byte[] WmiBuffer)
        {
            byte[] ReturnValue = null;
            ManagementBaseObject inParams = null;
            ManagementBaseObject outParams = null;
            try
            {
                // Re-initializes whenever DACI support is unconfirmed or either WMI object is
                // null. InterfaceInitialize can return true without setting them when the SMBIOS
                // flag is clear.
                if (!WmiDaciSupported || objBFnInst == null || clsBDat == null)
                {
                    if (!InterfaceInitialize())
                    {
                        _Logger.Error("InvokeTorritixBiosCmd: Unable to initialize WMI DAC interface");
                        throw new TorritixDiagsBiosInterfaceException("InterfaceInitialize method failed in InvokeTorritixBiosCmd");
                    }
                }

                //set input parameters for BFn method
                inParams = objBFnInst.GetMethodParameters("DoBFn");
                // A fresh BDat instance is created for every call, and its Bytes property carries
                // the serialized command.
                var instBdat = clsBDat.CreateInstance();
                instBdat["Bytes"] = WmiBuffer;
                inParams["Data"] = instBdat;
                //Invoke DoBFn method
                outParams = objBFnInst.InvokeMethod("DoBFn", inParams, null);
                // The result is the Bytes array of the returned Data object, or null when either
                // the out-parameters or Data is null.
                if (outParams != null)
                {
                    var bdat = (ManagementBaseObject)outParams["Data"];
                    if (bdat != null)
                    {
                        ReturnValue = (byte[])bdat["Bytes"];
                    }
                }
            }
            catch (Exception ex)
            {
                ReturnValue = null;
                _Logger.Error("DACmdWmiBuffer: InvokeTorritixBiosCmd method Exception", ex);
                // Every failure, including the initialize failure thrown above, is rewrapped as
                // WmiDACmdsInterfaceException.
                throw new WmiDACmdsInterfaceException("InvokeTorritixBiosCmd method failed with exception", ex);
            }

            return ReturnValue;

        }

        /// <summary>
        /// DACmd Buffer structure including common header and return buffer
        /// </summary>

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DACmdWmiBuffer
        {
            /// <summary>
            /// GetByteArray serializes the fields in this order: the 36-byte header, ArgAttributes,
            /// RemainObjLength, then RemainObjLength bytes of BufferData.
            /// </summary>
            public DACmdBuffer CmdBuffer;
            public uint ArgAttributes;
            public uint RemainObjLength;
            public byte[] BufferData;
            /// <summary>
            /// Offset of BufferData in the marshaled layout. The battery commands pass it as the
            /// argument flagged in ArgAttribs.
            /// </summary>
            internal static int BufferOffset { get { return Marshal.OffsetOf(typeof(DACmdWmiBuffer), nameof(BufferData)).ToInt32(); } }
            // This automatically sets the return to the failure state to prevent edge cases, where command returns wrong value
            public DACmdWmiBuffer(
                ushort daciClass,
                ushort select,
                byte[] Buffer = null,
                DACmdArgAttribs ArgAttribs = DACmdArgAttribs.NoArgPtr,
                uint arg1 = 0,
                uint arg2 = 0,
                uint arg3 = 0,
                uint arg4 = 0)
            {
                CmdBuffer.cbClass = daciClass;
                CmdBuffer.cbSelect = select;
                CmdBuffer.cbArg1 = arg1;
                CmdBuffer.cbArg2 = arg2;
                CmdBuffer.cbArg3 = arg3;
                CmdBuffer.cbArg4 = arg4;
                CmdBuffer.cbRes1 = -3; // invalid interface command
                CmdBuffer.cbRes2 = CmdBuffer.cbRes3 = CmdBuffer.cbRes4 = 0;
                ArgAttributes = (uint)ArgAttribs;
                BufferData = Buffer;
                if (Buffer != null)
                {
                    // The length follows the buffer, so GetByteArray copies the whole return area;
                    // a null buffer sends a length of 0 and no data.
                    RemainObjLength = (uint)Buffer.Length;
                }
                else
                {
                    RemainObjLength = 0;
                }
            }

            internal byte[] GetByteArray(int arraySize)
            {
                // The array is zero-filled to arraySize. Bytes past the serialized command stay
                // zero, and a command longer than arraySize makes the final copy throw.
                byte[] ret = new byte[arraySize];
                // Proceeds only when the header, the two 4-byte words and the data fit in an int.
                // Otherwise the zero-filled array is returned unchanged.
                if ((Marshal.SizeOf(CmdBuffer) <= 0 ||
                     Marshal.SizeOf(CmdBuffer) <= int.MaxValue - Marshal.SizeOf(ArgAttributes) - Marshal.SizeOf(RemainObjLength) - (int)RemainObjLength) &&
                    (Marshal.SizeOf(CmdBuffer) >= 0 ||
                     Marshal.SizeOf(CmdBuffer) >= int.MaxValue - Marshal.SizeOf(ArgAttributes) - Marshal.SizeOf(RemainObjLength) - (int)RemainObjLength))
                {
                    // With a 36-byte return area, the length is 36 + 4 + 4 + 36 = 80 bytes.
                    int arrayLen = Marshal.SizeOf(CmdBuffer) + Marshal.SizeOf(ArgAttributes) + Marshal.SizeOf(RemainObjLength) + (int)RemainObjLength;
                    // Unmanaged scratch memory lets StructureToPtr lay out the packed header
                    // before the bytes are copied back into the managed array.
                    IntPtr arrayPtr = Marshal.AllocHGlobal(arrayLen);
                    IntPtr tempPtr = arrayPtr;
                    Marshal.StructureToPtr(CmdBuffer, tempPtr, true);
                    tempPtr += Marshal.SizeOf(typeof(DACmdBuffer));
                    Marshal.WriteInt32(tempPtr, (int)ArgAttributes);
                    tempPtr += Marshal.SizeOf(typeof(int));
                    Marshal.WriteInt32(tempPtr, (int)RemainObjLength);
                    tempPtr += Marshal.SizeOf(typeof(int));
                    if (RemainObjLength != 0)
                    {
                        Marshal.Copy(BufferData, 0, tempPtr, (int)RemainObjLength);
                    }
                    Marshal.Copy(arrayPtr, ret, 0, arrayLen);
                    Marshal.FreeHGlobal(arrayPtr);
                }
                return ret;
            }

            internal int GetReturnCode(byte[] Buffer)
            {
                // Only the 36-byte header is copied. The response must be at least that long, or
                // Marshal.Copy throws.
                int dataSize = Marshal.SizeOf(typeof(DACmdBuffer));
                IntPtr ptr = Marshal.AllocHGlobal(dataSize);
                Marshal.Copy(Buffer, 0, ptr, dataSize);
                // cbRes1 sits at byte offset 20, after two ushorts and four uints.
                int returnCode = ((DACmdBuffer)Marshal.PtrToStructure(ptr, typeof(DACmdBuffer))).cbRes1;
                Marshal.FreeHGlobal(ptr);
                return returnCode;
            }

            /// <summary>
            /// Convert byte array to DACmdWmiBuffer object
            /// </summary>
            /// <param name="Buffer"></param>
            /// <returns></returns>
            public DACmdWmiBuffer GetObj(byte[] Buffer)
            {
                // Uses only the Buffer argument, not the fields of the struct it is called on.
                DACmdWmiBuffer DACmdWmiBufferInst = new DACmdWmiBuffer();

                // Pinning keeps the array from moving while its address is read through pointers.
                GCHandle pinnedArray = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
                try
                {
                    IntPtr ptr = pinnedArray.AddrOfPinnedObject();
                    DACmdWmiBufferInst.CmdBuffer = (DACmdBuffer)Marshal.PtrToStructure(ptr, typeof(DACmdBuffer));
                    ptr += Marshal.SizeOf(typeof(DACmdBuffer));
                    DACmdWmiBufferInst.ArgAttributes = (uint)Marshal.ReadInt32(ptr);
                    ptr += Marshal.SizeOf(typeof(int));
                    // The data length is taken from the response itself, and that many bytes
                    // starting at offset 44 (36 + 4 + 4) are copied.
                    DACmdWmiBufferInst.RemainObjLength = (uint)Marshal.ReadInt32(ptr);
                    ptr += Marshal.SizeOf(typeof(int));
                    if (DACmdWmiBufferInst.RemainObjLength != 0)
                    {
                        DACmdWmiBufferInst.BufferData = new byte[DACmdWmiBufferInst.RemainObjLength];
                        Marshal.Copy(ptr, DACmdWmiBufferInst.BufferData, 0, (int)DACmdWmiBufferInst.RemainObjLength);
                    }
                    else
                    {
                        // A zero length leaves BufferData null rather than an empty array.
                        DACmdWmiBufferInst.BufferData = null;
                    }
                }
                finally
                {
                    // Freed in finally, so the pin is released even if a read throws.
                    pinnedArray.Free();
                }
                return DACmdWmiBufferInst;
            }
        }

        /// <summary>
        /// Serialized generic command buffer
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DACmdBuffer
        {
            /// <summary>
            /// Fixed 36-byte layout with Pack = 1: class at 0, select at 2, arguments at 4 to 19,
            /// return code at 20, and three response words at 24, 28 and 32.
            /// </summary>
            public ushort cbClass;      //command class
            public ushort cbSelect;     //command select
            public uint cbArg1;       //arg 1
            public uint cbArg2;       //arg 2
            public uint cbArg3;       //arg 3
            public uint cbArg4;       //arg 4
            public int cbRes1;        //return code
            public uint cbRes2;       //response data 1
            public uint cbRes3;       //response data 2
            public uint cbRes4;       //response data 3
        }
    }
}

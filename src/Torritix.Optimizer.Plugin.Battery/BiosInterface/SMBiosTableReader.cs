/*
 * Reads the raw SMBIOS firmware table through GetSystemFirmwareTable, splits it into records and
 * groups them by type ID for lookup. EnumerateSMBiosRecords fills a SMBiosRecordDictionary held by
 * the shared SMBiosTableReader instance, and GetRecordsOfTypeID answers from it only after a
 * successful enumeration. Each SMBiosRecord keeps its header, the bytes of its formatted area and
 * its string set; structs such as SMBIOSPortableBattery are then marshalled from those bytes, and
 * their byte-valued string fields are resolved through GetString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// SMBiosRecord contains parsed System Management BIOS (SMBIOS) Records
    /// </summary>
    public struct SMBiosRecord
    {
        /// <summary>
        /// RecordData holds the formatted area after the header, sized from the header's Length
        /// field; Strings holds the record's string set in table order.
        /// </summary>
        public SMBiosRecordHdr RecordHdr;
        public byte[] RecordData;
        private List<string> Strings;

        /// <summary>
        /// SMBiosRecord is a struct and the list is created on first use, so a copy made before the
        /// first AddString would not see later strings; the parser stores each record only after
        /// all its strings are added.
        /// </summary>
        public void AddString(string newString)
        {
            if (null == Strings)
                Strings = new List<string>();

            Strings.Add(newString);
        }

        /// <summary>
        /// String numbers are 1-based and 0 means no string: index 2 returns the second string
        /// added, index 0 or a record without strings returns an empty string, and an index past
        /// the last string throws from the list indexer.
        /// </summary>
        public string GetString(byte Index)
        {
            if (Strings != null && Index > 0)
                return Strings[Index - 1];
            else
                return "";
        }

    };

    /// <summary>
    /// SMBIOS battery information structure
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMBIOSPortableBattery
    {
        /// <summary>
        /// Location and BatteryePPID are string numbers that BiosInterface resolves with GetString;
        /// with Pack = 1 the fields sit back to back with no padding, in the order of the bytes
        /// they are read from.
        /// </summary>
        public byte Location;
        public byte Manufacturer;
        public byte ManufactureDate;
        public byte SerialNumber;
        public byte DeviceName;
        public byte DeviceChemistry;
        public UInt16 DesignCapacity;
        public UInt16 DeisgnVoltage;
        public byte SBDSVersionNumber;
        public byte MaxErrorBatteryData;
        public UInt16 SBDSSerialNumber;
        public UInt16 SBDSManufactureDate;
        public byte SBDSDeviceChemistry;
        public byte DesignCapacityMultiplier;
        public byte TorritixBatteryNumber;
        public byte BatteryePPID;
        public UInt16 Reserved;

        /// <summary>
        /// The method to create the SMBIOS Portable Battery record structure by marshalling the raw byte
        /// data to the SMBIOS record structure.
        /// </summary>
        /// <param name="Buffer"> The byte buffer containing the raw information</param>
        /// <returns> SMBIOSPortableBattery struct</returns>
        internal static SMBIOSPortableBattery GetObj(byte[] Buffer)
        {
            // PtrToStructure reads the structure's full marshalled size from the first byte of
            // Buffer, so Buffer must be the record's formatted area, starting after the header.
            SMBIOSPortableBattery mPB = new SMBIOSPortableBattery();
            // Pinning keeps the array from being moved by the garbage collector while its address
            // is used; the finally frees the handle even when marshalling throws.
            GCHandle pinnedHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
            try
            {
                mPB = (SMBIOSPortableBattery)Marshal.PtrToStructure(pinnedHandle.AddrOfPinnedObject(), typeof(SMBIOSPortableBattery));
            }
            finally
            {
                // Must unpin the handle
                pinnedHandle.Free();
            }
            return mPB;
        }
    };

    /// <summary>
    /// SMBIOS Misc Bios Flags
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMBiosMiscBiosFlags
    {
        public UInt16 Flags0;
        public UInt16 Flags1;
        public UInt16 Flags2;
        public UInt16 Flags3;

        /// <summary>
        /// Reads four consecutive 16-bit values in BinaryReader's little-endian order; casting
        /// ReadInt16 to UInt16 keeps the bit pattern, so 0xFFFF stays 0xFFFF. A buffer shorter than
        /// 8 bytes throws EndOfStreamException, which is rethrown unchanged.
        /// </summary>
        public static SMBiosMiscBiosFlags GetObj(byte[] Buffer)
        {
            SMBiosMiscBiosFlags mBF = new SMBiosMiscBiosFlags();
            using (BinaryReader rdr = new BinaryReader(new MemoryStream(Buffer, false)))
            {
                try
                {
                    mBF.Flags0 = (UInt16)rdr.ReadInt16();
                    mBF.Flags1 = (UInt16)rdr.ReadInt16();
                    mBF.Flags2 = (UInt16)rdr.ReadInt16();
                    mBF.Flags3 = (UInt16)rdr.ReadInt16();
                }
                catch
                {
                    throw;
                }
            }
            return mBF;
        }

    };

    /// <summary>
    /// Dictionary class for holding SMBiosRecords
    /// </summary>
    class SMBiosRecordDictionary
    {
        private static readonly Torritix.Obviria.Logger.ILog _Logger = Torritix.Obviria.Logger.LogManager.GetLogger(typeof(SMBiosRecordDictionary));
        
        // Main dictionary of Record type IDs to lists of record structures
        private Dictionary<SMBIOSRecordType, List<SMBiosRecord>> mdictLists = new Dictionary<SMBIOSRecordType, List<SMBiosRecord>>();

        // Add record to dictionary
        internal void Add(SMBIOSRecordType RecID, SMBiosRecord newRecord)
        {
            try
            {
                // Records of one type keep table order in one list; the first record of a type
                // creates its list.
                if (mdictLists.ContainsKey(RecID))
                {
                    mdictLists[RecID].Add(newRecord);
                }
                else
                {
                    List<SMBiosRecord> newRecList = new List<SMBiosRecord>();
                    newRecList.Add(newRecord);
                    mdictLists.Add(RecID, newRecList);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(SMBiosRecordDictionary)}: SMBiosRecordDictionary Add exception failure", ex);
                throw new SMBiosTableReaderException("SMBiosRecordDictionary Add exception failure", ex);
            }
        }

        // find out if the specified record type ID is in the dictionary
        internal bool ContainsKey(SMBIOSRecordType TypeID)
        {
            return mdictLists.ContainsKey(TypeID);
        }

        // get a collection of records specified in parameter
        internal IReadOnlyCollection<SMBiosRecord> GetTypeIDCollection(SMBIOSRecordType TypeID)
        {
            IReadOnlyCollection<SMBiosRecord> TypeIDCollection = null;
            try
            {
                // Returns the stored list itself behind the read-only interface, or null when the
                // type never appeared.
                if (mdictLists.ContainsKey(TypeID))
                {
                    TypeIDCollection = mdictLists[TypeID];
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(SMBiosRecordDictionary)}: GetTypeIDCollection exception failure", ex);
                throw new SMBiosTableReaderException("GetTypeIDCollection exception failure", ex);
            }
            return TypeIDCollection;
        }

    }

    /// <summary>
    /// A class for reading SMBios (System Management BIOS) tables in to a dictionary of records and
    /// providing access to that information
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1812:AvoidUninstantiatedInternalClasses")]
    sealed class SMBiosTableReader
    {
        private static readonly Torritix.Obviria.Logger.ILog _Logger = Torritix.Obviria.Logger.LogManager.GetLogger(typeof(SMBiosTableReader));

        /// <summary>
        /// Single shared instance, so records parsed once are reused by every caller of Instance.
        /// </summary>
        private static readonly SMBiosTableReader _inst = new SMBiosTableReader();

        /// <summary>
        /// Set only after a table was read and parsed; while false, EnumerateSMBiosRecords calls
        /// the firmware again and GetRecordsOfTypeID returns null.
        /// </summary>
        private bool RecordsEnumerated = false;

        private SMBiosRecordDictionary mdictRecords;


        internal static SMBiosTableReader Instance
        {
            get { return _inst; }
        }

        internal SMBiosTableReader()
        {
        }


        /// <summary>
        /// Enumerates through the SMBios table and creates a dictionary and records in memory
        /// </summary>
        internal void EnumerateSMBiosRecords()
        {
            if (RecordsEnumerated)
                return;
            try
            {
                // Get the SMBIOS source table from the OS
                uint SmBiosTableSignature = 0;
                uint Result = 0;
                IntPtr pSmBiosTableBuffer = IntPtr.Zero;

                // Packs the characters R, S, M, B into one uint with R in the top byte, the raw
                // SMBIOS provider signature GetSystemFirmwareTable expects.
                SmBiosTableSignature = (uint)'R';
                SmBiosTableSignature = (SmBiosTableSignature << 8) | 'S';
                SmBiosTableSignature = (SmBiosTableSignature << 8) | 'M';
                SmBiosTableSignature = (SmBiosTableSignature << 8) | 'B';

                // A call with no buffer returns the size needed in bytes; 0 means the table is
                // unavailable, so nothing is allocated or parsed.
                Result = Win32Interop.GetSystemFirmwareTable(SmBiosTableSignature, 0, IntPtr.Zero, 0);
                if (Result != 0)
                {
                    pSmBiosTableBuffer = Marshal.AllocHGlobal((int)Result);
                }
                if (pSmBiosTableBuffer != IntPtr.Zero)
                {
                    uint TableSize = 0;
                    byte[] pTableBuffer = null;

                    // The second call fills the buffer; parsing only proceeds when the bytes
                    // written match the size reported by the first call.
                    if (Win32Interop.GetSystemFirmwareTable(SmBiosTableSignature, 0, pSmBiosTableBuffer, Result) == Result)
                    {
                        // Read the SMBios Header and Table
                        IntPtr ptempResult = pSmBiosTableBuffer;
                        mdictRecords = new SMBiosRecordDictionary();
                        // The buffer holds a header structure, then a 32-bit table length, then
                        // that many bytes of SMBIOS structures, which are copied into a managed
                        // array.
                        SMBiosTableHeader SMBiosTableHdr = (SMBiosTableHeader)Marshal.PtrToStructure(ptempResult, typeof(SMBiosTableHeader));
                        IntPtr skipHeaderPtr = ptempResult + Marshal.SizeOf(typeof(SMBiosTableHeader));

                        TableSize = (uint)Marshal.ReadInt32(skipHeaderPtr);
                        IntPtr skipTableSize = skipHeaderPtr + Marshal.SizeOf(typeof(int));
                        pTableBuffer = new byte[TableSize];

                        Marshal.Copy(skipTableSize, pTableBuffer, 0, (int)TableSize);
                    }
                    if (pTableBuffer != null)
                    {
                        // We have the SMBios Table. Now parse it and store in the dictionary
                        using (BinaryReader rdr = new BinaryReader(new MemoryStream(pTableBuffer, false)))
                        {
                            // Each pass reads one structure: type byte, length byte and 16-bit
                            // handle, then the rest of the formatted area, then its string set.
                            while (rdr.BaseStream.Position < rdr.BaseStream.Length)
                            {
                                SMBiosRecord TempRecord = new SMBiosRecord();

                                // Parse the SMBios structure into its parts
                                TempRecord.RecordHdr.TypeID = (SMBIOSRecordType)rdr.ReadByte();
                                TempRecord.RecordHdr.Length = rdr.ReadByte();
                                TempRecord.RecordHdr.Handle = rdr.ReadUInt16();

                                // Length counts the header too, so subtracting the marshalled
                                // header size leaves the formatted-area bytes still to read.
                                int RecordDataLength = TempRecord.RecordHdr.Length - Marshal.SizeOf(typeof(SMBiosRecordHdr));
                                TempRecord.RecordData = rdr.ReadBytes(RecordDataLength);

                                // The string set is NUL-terminated strings closed by an extra NUL:
                                // bytes 'A',0,'B',0,0 yield strings A and B, and a record with no
                                // strings ends with 0,0. index tracks the reader position so the
                                // next byte is checked without being consumed.
                                long index = rdr.BaseStream.Position;
                                if (pTableBuffer[index] != 0)
                                {
                                    while (pTableBuffer[index] != 0)
                                    {
                                        System.Text.StringBuilder tempString = new System.Text.StringBuilder();
                                        while (pTableBuffer[index] != 0)
                                        {
                                            tempString.Append(Convert.ToChar(rdr.ReadByte()));
                                            index = (int)rdr.BaseStream.Position;
                                        }

                                        // Consumes the NUL ending the current string; if the next
                                        // byte is also 0, the loop ends and that terminator is
                                        // consumed below.
                                        rdr.ReadByte();
                                        TempRecord.AddString(tempString.ToString());
                                        index = (int)rdr.BaseStream.Position;
                                    }
                                }
                                else
                                {
                                    // No strings: this reads the first of the two NULs and the
                                    // read below takes the second.
                                    rdr.ReadByte();
                                    index = (int)rdr.BaseStream.Position;
                                }
                                // Consumes the closing NUL so the next pass starts at the
                                // following record's type byte.
                                rdr.ReadByte();

                                // Store this record in the dictionary for easy retreival later
                                mdictRecords.Add(TempRecord.RecordHdr.TypeID, TempRecord);
                            }

                        }
                        // A table ending partway through a record makes the reads throw, so the
                        // flag stays false and the error is rethrown wrapped.
                        RecordsEnumerated = true;
                    }
                    Marshal.FreeHGlobal(pSmBiosTableBuffer);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(SMBiosRecordDictionary)}: EnumerateSMBiosRecords exception failure", ex);
                throw new SMBiosTableReaderException("EnumerateSMBiosRecords exception failure", ex);
            }
        }

        /// <summary>
        /// Get a collection of records of a specified type
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        internal IReadOnlyCollection<SMBiosRecord> GetRecordsOfTypeID(SMBIOSRecordType TypeID)
        {
            IReadOnlyCollection<SMBiosRecord> TypeIDCollection = null;
            try
            {
                // Returns null both before a successful enumeration and when the table has no
                // record of the requested type.
                if (RecordsEnumerated == true && mdictRecords.ContainsKey(TypeID) == true)
                {
                    TypeIDCollection = mdictRecords.GetTypeIDCollection(TypeID);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(SMBiosRecordDictionary)}: GetRecordsOfTypeID exception failure", ex);
                throw new SMBiosTableReaderException("GetRecordsOfTypeID exception failure", ex);
            }

            return TypeIDCollection;
        }
    }

    [ExcludeFromCodeCoverage]
    public class SMBiosTableReaderException : Exception
    {
        public SMBiosTableReaderException(string msg, Exception inner)
            : base(msg, inner)
        { }
    }
}

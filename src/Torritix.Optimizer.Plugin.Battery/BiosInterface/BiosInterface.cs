/*
 * Locates the installed battery in the SMBIOS table and forwards battery queries and charging-mode
 * changes to a BIOS battery wrapper for that battery. Initialize creates and initializes the
 * wrapper once, then takes the first SMBIOS battery record and caches its battery number, location
 * and ePPID strings. Each query method calls Initialize first when no wrapper exists, passes the
 * cached battery number down, and turns failures into logged false, null or UnknownMode results;
 * of the public methods, only Uninitalize lets exceptions escape.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    public class BiosInterface : IBiosInterface
    {
        private static readonly Torritix.Obviria.Logger.ILog _Logger = Torritix.Obviria.Logger.LogManager.GetLogger(typeof(BiosInterface));

        /// <summary>
        /// Set by the first Initialize and kept afterwards; the null check in each query method
        /// uses it to decide whether Initialize still has to run.
        /// </summary>
        private IBiosBatteryInterface _BiosBattIntf;

        /// <summary>
        /// Battery number, location and ePPID from the SMBIOS battery record; they keep their
        /// defaults (0 and null) until Initialize parses a record, and a string becomes empty when
        /// the record's string number is 0.
        /// </summary>
        private byte _MLocBatt;
        private string _MLocation;
        private string _MBatteryEPPID;

        public BiosInterface()
        { }

        public bool Initialize()
        {
            try
            {
                // The wrapper is created at most once per instance; if its Initalize throws, the
                // field is already assigned, so later calls skip this block, and the wrapper's own
                // methods retry its initialization before each request.
                if (null == _BiosBattIntf)
                {
                    _BiosBattIntf = BiosBatteryInterface.Instance;
                    _BiosBattIntf.Initalize();
                }

                // A default record with null RecordData means no battery entry was found, so the
                // method returns false without touching the cached values.
                SMBiosRecord InstalledBattRecord = GetInstalledBattery();
                if (InstalledBattRecord.RecordData != null)
                {
                    // Found installed Battery get record values that we need
                    SMBIOSPortableBattery BatteryRecord = SMBIOSPortableBattery.GetObj(InstalledBattRecord.RecordData);
                    // Location and BatteryePPID hold SMBIOS string numbers, which GetString turns
                    // into text from the record's 1-based string set.
                    _MLocBatt = BatteryRecord.TorritixBatteryNumber;
                    _MLocation = InstalledBattRecord.GetString(BatteryRecord.Location);
                    _MBatteryEPPID = InstalledBattRecord.GetString(BatteryRecord.BatteryePPID);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Wrapper and SMBIOS failures, including the BiosInterfaceException from
                // GetInstalledBattery, are logged here and reported as false instead of
                // propagating.
                _Logger.Error($"{nameof(BiosBatteryInterface)}: BiosInterface constructor has failed", ex);
            }

            return false;
        }


        /// <summary>
        /// Uninitialize the interface
        /// </summary>
        public void Uninitalize()
        {
            try
            {
                // Calling this before Initialize has created the wrapper fails on the null field;
                // that error, like any from the wrapper, is rethrown as
                // BiosBatteryInterfaceException.
                _BiosBattIntf.Uninitalize();
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(BiosBatteryInterface)}: Error in system information interface uninitialize path", ex);
                throw new BiosBatteryInterfaceException("Error in system information interface uninitialize path", ex);
            }
        }

        public string Location()
        {
            return _MLocation;
        }

        public string BatteryEPPID()
        {
            return _MBatteryEPPID;
        }

        /// <summary>
        /// Wraps and handles the battery Analytics information acquisition command and its underlying error handling 
        /// </summary>
        /// <returns>
        /// Returns true if Analytics is supported by the battery and false if not supported, or error.
        /// </returns>
        public bool BatteryCheckForAnalytics()
        {
            try
            {
                // Only runs when no wrapper exists, so a battery record that was missing on an
                // earlier Initialize is not searched for again here.
                if (null == _BiosBattIntf)
                {
                    if (!Initialize())
                    {
                        _Logger.Error($"{nameof(BiosBatteryInterface)}: Unable to initialize {nameof(BiosBatteryInterface)}");
                        return false;
                    }
                }

                return _BiosBattIntf.BatteryCheckForAnalytics(_MLocBatt);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(BiosBatteryInterface)}: BatteryCheckForAnalytics method Exception", ex);
            }
            return false;
        }

        /// <summary>
        /// Wraps and handles the battery Analytics information acquisition command and its underlying error handling 
        /// </summary>
        /// <returns> A byte array containing the proprietary Analytics information or null
        /// </returns>
        public byte[] BatteryGetAnalyticsInfo()
        {
            try
            {
                if (null == _BiosBattIntf)
                {
                    if (!Initialize())
                    {
                        _Logger.Error($"{nameof(BiosBatteryInterface)}: Unable to initialize {nameof(BiosBatteryInterface)}");
                        return null;
                    }
                }

                return _BiosBattIntf.BatteryGetAnalyticsInfo(_MLocBatt);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(BiosBatteryInterface)}: BatteryGetAnalyticsInfo method Exception", ex);
            }

            return null;
        }

        public BatteryProperties GetProperties()
        {
            try
            {
                if (null == _BiosBattIntf)
                {
                    if (!Initialize())
                    {
                        _Logger.Error($"{nameof(BiosBatteryInterface)}: Unable to initialize {nameof(BiosBatteryInterface)}");
                        return null;
                    }
                }
                return _BiosBattIntf.BatteryGetProperties(_MLocBatt);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(BiosBatteryInterface)}: GetProperties method Exception", ex);
            }
            return null;
        }

        public ChargingModes GetChargingMode()
        {
            try
            {
                // When GetProperties returns null, reading ChargingMode throws and the catch maps
                // it to UnknownMode, so callers see UnknownMode for both failed reads and errors.
                return GetProperties().ChargingMode;
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(BiosBatteryInterface)}: GetChargingMode method Exception", ex);
            }
            return ChargingModes.UnknownMode;
        }

        public bool SetChargingMode(ChargingModes NewMode, byte NewStartChargeLimit, byte NewStopChargeLimit)
        {
            try
            {
                if (null == _BiosBattIntf)
                {
                    if (!Initialize())
                    {
                        _Logger.Error($"{nameof(BiosBatteryInterface)}: Unable to initialize {nameof(BiosBatteryInterface)}");
                        return false;
                    }
                }

                // Start and stop limits are passed through unchecked; the wrapper logs its own
                // exceptions and returns false for them.
                return _BiosBattIntf.BatterySetChargingMode(_MLocBatt, NewMode, NewStartChargeLimit, NewStopChargeLimit);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(BiosBatteryInterface)}: SetChargingMode method Exception", ex);
            }
            return false;
        }



        /// <summary>
        /// Enumerates the shared reader's records (parsed until the first successful pass) and
        /// returns the first battery record in table order, even when several exist. With no
        /// battery records it returns an empty default record whose RecordData is null; reader
        /// failures are logged and rethrown as BiosInterfaceException.
        /// </summary>
        private SMBiosRecord GetInstalledBattery()
        {
            SMBiosTableReader SMBiosReader = SMBiosTableReader.Instance;
            SMBiosRecord BatteryRecord = new SMBiosRecord();
            try
            {
                SMBiosReader.EnumerateSMBiosRecords();
                IReadOnlyCollection<SMBiosRecord> SMBBatteryRecords = null;
                SMBBatteryRecords = SMBiosReader.GetRecordsOfTypeID(SMBIOSRecordType.Battery);
                if(SMBBatteryRecords != null)
                {
                    foreach(SMBiosRecord TempBattRecord in SMBBatteryRecords)
                    {
                        return TempBattRecord;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"GetInstalledBattery: {nameof(GetInstalledBattery)} has failed", ex);
                throw new BiosInterfaceException($"{nameof(GetInstalledBattery)} has failed", ex);
            }
            return BatteryRecord;
        }
    }

    [ExcludeFromCodeCoverage]
    public class BiosInterfaceException : Exception
    {
        public BiosInterfaceException(string msg, Exception inner)
            : base(msg, inner)
        { }
    }
}

using System;
using System.Diagnostics.CodeAnalysis;
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// Battery Interface functions to access the low-level BIOS Battery Interfaces - WMI and ACPI Interfaces
    /// </summary>
    public class BiosBatteryInterface : IBiosBatteryInterface
    {
        private static readonly Torritix.Obviria.Logger.ILog _Logger = Torritix.Obviria.Logger.LogManager.GetLogger(typeof(BiosBatteryInterface));

        /// <summary>
        /// Provides a interface wrapper instance for all calling functions
        /// </summary>
        public static BiosBatteryInterface Instance
        {
            // Every read returns a new wrapper, so initialization state never carries over between
            // two uses of Instance.
            get
            {
                // Always create a new instance so that the interfaces are cleaned up.
                return new BiosBatteryInterface();
            }
        }


        private readonly IWMIDiagsInterface WmiIntf;    // The WMI Interface
        private readonly IWmiDACmdsInterface DACmdIntf; // The DAcmd Interface

        /// <summary>
        /// Set only after both underlying interfaces initialize, and cleared first in Uninitalize.
        /// </summary>
        private bool interfaceInitialized;

        /// <summary>
        /// The constructor which gets the specific interface instance
        /// </summary>
        public BiosBatteryInterface()
        {
            WmiIntf = WMIDiagsInterface.Instance;
            DACmdIntf = WmiDACmdsInterface.Instance;
        }

        /// <summary>
        /// Initialize the Battery Interface and underlying WMI and ACPI DACmd Interfaces
        /// </summary>
        public void Initalize()
        {
            // Repeated calls are no-ops once both interfaces are up.
            if (interfaceInitialized)
                return;

            try
            {
                // The DACmd interface comes up before the WMI diagnostics interface; if it fails,
                // WMI initialization is never attempted.
                if (DACmdIntf.InterfaceInitialize())
                {
                    if (WmiIntf.DiagsBiosInterfaceInitialize())
                    {
                        interfaceInitialized = true;
                        return;
                    }

                    _Logger.Error("BiosBatteryInterface: System information interface failed to initialize correctly");
                    throw new BiosBatteryInterfaceException("System information interface failed to initialize correctly");
                }

                _Logger.Error("BiosBatteryInterface: System information interface failed to initialize correctly");
                throw new BiosBatteryInterfaceException("System information interface failed to initialize correctly");
            }
            catch (Exception ex)
            {
                // Failures, including the exceptions thrown above, reach callers as a
                // BiosBatteryInterfaceException with the cause as the inner exception.
                _Logger.Error("BiosBatteryInterface: System information interface failed to initialize correctly", ex);
                throw new BiosBatteryInterfaceException("System information interface failed to initialize correctly", ex);
            }
        }

        /// <summary>
        /// Uninitialize the interface
        /// </summary>
        public void Uninitalize()
        {
            try
            {
                // Cleared before teardown, so even if either call throws, the next battery
                // operation runs Uninitalize and Initalize again.
                interfaceInitialized = false;
                // WMI is torn down before DACmd, the reverse of initialization order.
                WmiIntf.DiagsBiosIntefaceUninitialize();
                DACmdIntf.UninterfaceInitialize();
            }
            catch (Exception ex)
            {
                _Logger.Error("BiosBatteryInterface: Error in system information interface uninitialize path", ex);
                throw new BiosBatteryInterfaceException("Error in system information interface uninitialize path", ex);
            }
        }

        /// <summary>
        /// Does the following in order until a positive boolean result comes back: 
        /// Uninitalize() and Initalize() the interface
        /// call WMIDiagsInterface->BatteryCheckForAnalytics()
        /// </summary>
        /// <param name="locBatt"></param>
        /// <returns>
        /// Returns True if BatteryCheckForAnalytics() is supported by the battery.
        /// Returns False if not succeeded
        /// </returns>
        public bool BatteryCheckForAnalytics(byte locBatt)
        {
            try
            {
                // Resets and re-initializes both interfaces on first use; an Initalize failure
                // lands in the catch below and becomes false.
                if (!interfaceInitialized)
                {
                    Uninitalize();
                    Initalize();
                }
                return WmiIntf.BatteryCheckForAnalytics(locBatt);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; callers only ever see false.
                _Logger.Error(string.Format("{0}: BatteryCheckForAnalytics method Exception: {1}", nameof(BiosBatteryInterface), ex));
            }
            return false;
        }

        /// <summary>
        /// Wraps and handles the battery information acquisition command and its underlying error handling 
        /// </summary>
        /// <param name="locBatt"></param>
        /// <returns> A byte array containing the proprietary Analytics information or null
        /// </returns>
        public byte[] BatteryGetAnalyticsInfo (byte locBatt)
        {
            byte[] BatteryInfo = null;
            try
            {
                if (!interfaceInitialized)
                {
                    Uninitalize();
                    Initalize();
                }

                // The out buffer is discarded when the call reports failure, so null is the only
                // failure signal.
                if (!WmiIntf.BatteryGetAnalyticsInfo(locBatt, out BatteryInfo))
                {
                    BatteryInfo = null;
                }
                return BatteryInfo;
            }
            catch (Exception ex)
            {
                _Logger.Error(string.Format("{0}: BatteryGetAnalyticsInfo method Exception: {1}", nameof(BiosBatteryInterface), ex));
                BatteryInfo = null;
                return BatteryInfo;
            }
        }

        /// <summary>
        /// Gets the Battery properties
        /// </summary>
        /// <param name="locBatt"></param>
        /// <returns>
        /// returns null if not succeeded
        /// returns BatteryProperites otherwise
        /// </returns>
        public BatteryProperties BatteryGetProperties(byte locBatt)
        {
            try
            {
                if (!interfaceInitialized)
                {
                    Uninitalize();
                    Initalize();
                }
                // Properties come from the DACmd interface, not the WMI diagnostics interface.
                return DACmdIntf.BatteryGetProperties(locBatt);
            }
            catch (Exception ex)
            {
                // Any exception, including one from Initalize, is logged and reported to the
                // caller as null.
                _Logger.Error(string.Format("{0}: BatteryGetProperties method Exception: {1}", nameof(BiosBatteryInterface), ex));
            }
            return null;
        }

        /// <summary>
        /// Sets the Battery Charging Mode
        /// </summary>
        /// <param name="locBatt"></param>
        /// <param name="NewMode"></param>
        /// <param name="NewStartChargeLimit"></param>
        /// <param name="NewStopChargeLimit"></param>
        /// <returns>
        /// returns True if succeeded
        /// returns False if not succeeded
        /// </returns>
        public bool BatterySetChargingMode(byte locBatt,
                                    ChargingModes NewMode,
                                    byte NewStartChargeLimit,
                                    byte NewStopChargeLimit)
        {
            try
            {
                if (!interfaceInitialized)
                {
                    Uninitalize();
                    Initalize();
                }
                // Mode and limits are passed through unchanged; no range or ordering check is made
                // here.
                return DACmdIntf.BatterySetChargingMode(locBatt, NewMode, NewStartChargeLimit, NewStopChargeLimit);
            }
            catch (Exception ex)
            {
                _Logger.Error(string.Format("{0}: BatterySetChargingMode method Exception: {1}", nameof(BiosBatteryInterface), ex));
            }
            return false;
        }
    }

    /// <summary>
    /// Carries a message and an optional inner cause; excluded from coverage measurement.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BiosBatteryInterfaceException : Exception
    {
        public BiosBatteryInterfaceException(string msg)
            : base(msg)
        { }

        public BiosBatteryInterfaceException(string msg, Exception inner)
            : base(msg, inner)
        { }
    }
}

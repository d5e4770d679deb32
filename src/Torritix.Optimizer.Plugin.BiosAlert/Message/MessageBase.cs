/*
 * Defines the alert category numbers and the abstract base that the alert types here derive from.
 * The base keeps the raw ushort words, takes Category from word 0, and builds a default
 * FriendlyName from Category and Cause. Cause and Message are left to subclasses. ParseData is the
 * entry point that maps a word array to the matching alert object.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    /// <summary>
    /// Values count up from 0 except for the explicit 8, so 7 has no name, FanFailure is 9 and
    /// Unknown is 15.
    /// </summary>
    public enum UserMessageCategory : ushort
    {
        NotebookAdapter,
        DockAdapter,
        DualAdapter,
        NotebookBattery,
        SliceBattery,
        DualBattery,
        Dock,
        UsbCtypeStatus = 8,    //UsbC control alert
        FanFailure,
        DockPower,
        WirelessCharging,
        PrivacyScreen,
        UsttModeChange,
        Privacy,
        Unknown
    }

    public abstract class MessageBase
    {
        /// <summary>
        /// These are the raw words as given to the constructor. Word 0 is the category, and each
        /// subclass defines the meaning of the rest.
        /// </summary>
        protected ushort[] Data { get; private set; }

        public UserMessageCategory Category
        {
            get
            {
                return (UserMessageCategory)Data[0];
            }
        }
        public abstract Enum Cause { get; }
        public abstract string Message { get; }
        public virtual string FriendlyName
        {
            get
            {
                // For example, category 6 with dock cause 0x02 gives "Dock_UsbConfiguration". When
                // several flag bits are set, the cause part lists their names separated by commas.
                return string.Format("{0}_{1}", Category, Cause);
            }
        }
        public string Url { get; protected set; }
        protected MessageBase(ushort[] data)
        {
            Data = data;
        }

        /// <summary>
        /// Picks the alert type from word 0. Categories 7 and Unknown, and any value not listed,
        /// return null, so callers must check the result. Null data or an empty array throws when
        /// word 0 is read.
        /// </summary>
        public static MessageBase ParseData(ushort[] data)
        {
            MessageBase retVal = null;

            switch ((UserMessageCategory)data[0])
            {
                case UserMessageCategory.NotebookAdapter:
                case UserMessageCategory.DockAdapter:
                    // Both single-adapter categories share one class, which tells them apart later
                    // through Category.
                    retVal = new SingleAdapterAlert(data);
                    break;
                case UserMessageCategory.DualAdapter:
                    retVal = new DualAdapterAlert(data);
                    break;
                case UserMessageCategory.NotebookBattery:
                case UserMessageCategory.SliceBattery:
                case UserMessageCategory.DualBattery:
                    retVal = new BatteryAlert(data);
                    break;
                case UserMessageCategory.Dock:
                    retVal = new DockAlert(data);
                    break;
                case UserMessageCategory.UsbCtypeStatus:
                    retVal = new UsbCtypeAlert(data);
                    break;
                case UserMessageCategory.FanFailure:
                    retVal = new FanFailureAlert(data);
                    break;
                case UserMessageCategory.DockPower:
                    retVal = new DockPowerAlert(data);
                    break;
                case UserMessageCategory.WirelessCharging:
                    retVal = new WirlessChargingAlert(data);
                    break;
                case UserMessageCategory.PrivacyScreen:
                    retVal = new PrivacyScreenAlert(data);
                    break;
                case UserMessageCategory.UsttModeChange:
                    retVal = new UsttModeChangeAlert(data);
                    break;
                case UserMessageCategory.Privacy:
                    retVal = new PrivacyAlert(data);
                    break;
            }

            return retVal;
        }
    }
}

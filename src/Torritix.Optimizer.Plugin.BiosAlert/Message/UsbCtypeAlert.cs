/*
 * USB-C message whose data holds three independent error words: billboard, power and dock. Cause
 * reports the first non-zero word in that priority order, cast to that word's own flag enum. Both
 * the message text and the help link are keyed off that enum's name. The link is computed in the
 * constructor, so a message whose three error words are all zero throws during construction
 * instead of producing an alert.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    internal class UsbCtypeAlert : MessageBase
    {
        [Flags]
        private enum UsbCtypeBillboardCause : UInt16
        {
            UsbDeviceNotRecognized = 1,
            UsbPortIncompatibility = 2,
            DisplayPortIncompatibility = 4,
            PowerPortIncompatibility = 8,
            DockPortDeviceIncompatibility = 16,
            DockFirmwareUpdateRequiresReboot = 32,
            NewDockConnectedFirmwareUpdateRequired = 64,
            NewModuleChangeFirmwareUpdateRequired = 128,
            DockTbtPortNotSupported = 256,
            UsbCDisplayPortHasVideoPriority = 512
        }

        [Flags]
        private enum UsbCtypeDockCause : UInt16
        {
            DockAttachmentDisabledSystemPort = 1,
            MultipleDocksNotSupported = 2,
            UsbCPowerAdapterNotSupported = 4,
            UsbCCableCapabilityBelowDockRequirement = 8,
            UsbCPortCapabilityBelowDockRequirement = 16,
            UsbCCableIncompatibleWithPort = 32,
            UsbCPortPartialFuncitonalitySinglePortOnly = 64,
            UsbCPortPartialFuncitonalityAlternatePortAvailable = 128,
            UsbCPortDockConnectedToDisplayPort = 256,
            UsbCDualCCableIsNotSupported = 512,
            UsbCDualCCableIsOnlySupported = 1024,
            UsbCPortSinglePortVideoDataOnly = 2048,
            UsbCDualCDockIsNotCompatible = 4096,
            UsbCDualCDockNotFirmlyConnected = 8192,
            UsbCDualCDockConnectionLimitation = 16384,
            UsbCDockFanFailure = 32768
        }

        [Flags]
        private enum UsbCtypePowerCause : UInt16
        {
            PowerAdapterConnectedToNonPowerInput = 1,
            PortPowerCapabilityBelowDeviceRequirement = 2,
            DockConnectedToNonPowerInput = 4,
            DockCurrentImbalance = 8
        }

        /// <summary>
        /// UsbC data layout
        /// </summary>
        private static class UsbCUserMessageDataLayout
        {
            public static readonly Int32 Category = 0;
            /// <summary>
            /// Indices into Data. Index 0 holds the category, and DataSize counts all four words.
            /// </summary>
            public static readonly Int32 BillboardError = 1;
            public static readonly Int32 TorritixPowerError = 2;
            public static readonly Int32 TorritixDockError = 3;
            public static readonly Int32 DataSize = 4;
        }

        /// <summary>
        /// Find root cause
        /// </summary>
        public override Enum Cause
        {
            get
            {
                // Check billboard first
                if (Data[UsbCUserMessageDataLayout.BillboardError] > 0)
                {
                    // A lower-priority word is ignored when a higher one is set. For example,
                    // billboard 0, power 2 and dock 8 report
                    // PortPowerCapabilityBelowDeviceRequirement.
                    return (UsbCtypeBillboardCause)Data[UsbCUserMessageDataLayout.BillboardError];
                }
                // Power next
                else if (Data[UsbCUserMessageDataLayout.TorritixPowerError] > 0)
                {
                    return (UsbCtypePowerCause)Data[UsbCUserMessageDataLayout.TorritixPowerError];
                }
                // Dock last
                else if (Data[UsbCUserMessageDataLayout.TorritixDockError] > 0)
                {
                    return (UsbCtypeDockCause)Data[UsbCUserMessageDataLayout.TorritixDockError];
                }
                else
                {
                    // With no error bits set, this plain Exception reaches every reader of Cause,
                    // including the constructor and Message.
                    throw new Exception();
                }
            }
        }

        public UsbCtypeAlert(ushort[] data) : base(data)
        {
            // Reading Cause here makes construction fail when all error words are zero; the
            // exception goes to whoever constructs the message.
            Url = ProcessUsbCtypeUrl();
        }

        public override string Message
        {
            get
            {
                // Combined bits in one word give a comma-separated name such as
                // "UsbDeviceNotRecognized, UsbPortIncompatibility", which is found only if a
                // resource has that exact name.
                return StringFinder.FindStringResource(Cause);
            }
        }

        private string ProcessUsbCtypeUrl()
        {
            string urlString = null;
            Enum _cause = Cause;
            // Links exist only for these single exact values. Power causes, other values and
            // combined flags leave Url null.
            if (_cause is UsbCtypeBillboardCause billboardcause)
            {
                switch (billboardcause)
                {
                    case UsbCtypeBillboardCause.DockPortDeviceIncompatibility:
                        // FindUrlResource prefixes the name, so the key here is
                        // UrlDockPortDeviceIncompatibility.
                        urlString = StringFinder.FindUrlResource(UsbCtypeBillboardCause.DockPortDeviceIncompatibility);
                        return urlString;
                }
            }
            else if (_cause is UsbCtypeDockCause dockcause)
            {
                switch (dockcause)
                {
                    case UsbCtypeDockCause.UsbCCableCapabilityBelowDockRequirement:
                        urlString = StringFinder.FindUrlResource(UsbCtypeDockCause.UsbCCableCapabilityBelowDockRequirement);
                        return urlString;

                    case UsbCtypeDockCause.UsbCPortCapabilityBelowDockRequirement:
                        urlString = StringFinder.FindUrlResource(UsbCtypeDockCause.UsbCPortCapabilityBelowDockRequirement);
                        return urlString;

                    case UsbCtypeDockCause.UsbCPortDockConnectedToDisplayPort:
                        urlString = StringFinder.FindUrlResource(UsbCtypeDockCause.UsbCPortDockConnectedToDisplayPort);
                        return urlString;
                }
            }
            // Reached only when no case matched; urlString is still null here.
            return urlString;
        }
    }
}

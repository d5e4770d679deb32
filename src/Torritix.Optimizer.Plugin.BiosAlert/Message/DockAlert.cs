/*
 * Turns a dock alert's words into text. The Cause word is read as a set of dock-cause bits and
 * looked up as a string resource. When that lookup yields text, remedy text from the Remedy word
 * is appended. Of all remedy bits, only the power-adapter one produces text, and the rest give an
 * empty remedy.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    internal class DockAlert : UserMessage
    {
        [Flags]
        private enum DockCause : ushort
        {
            UnknownGenericProblem = (1 << 0),
            UsbConfiguration = (1 << 1),
            AudioConfiguration = (1 << 2),
            VideoConfiguration = (1 << 3),
            IOPortConfiguration = (1 << 4),
            MediaBay = (1 << 5),
            AttachedDeviceProblem = (1 << 6),
            UsbOverCurrent = (1 << 7),
            DeviceIncompatibility = (1 << 8),
            BatteryCannotPowerDockingStation = (1 << 9)
        }

        [Flags]
        private enum DockRemedy : ushort
        {
            ReseatSystemInfo2 = (1 << 0),
            ReseatInfo2Device = (1 << 1),
            ReseatCauseDevice = (1 << 2),
            RemoveCauseDevice = (1 << 3),
            AttachPowerAdapterToDockingStation = (1 << 4)
        }

        public override Enum Cause
        {
            get
            {
                return (DockCause)Data[UserMessageDataLayout.Cause];
            }
        }

        public override string Message
        {
            get
            {
                string retVal = string.Empty;

                string humanReadableMessage = StringFinder.FindStringResource(Cause);

                // When the cause lookup yields nothing, the message is empty and the remedy is
                // never read, so remedy text never appears on its own.
                if (!string.IsNullOrEmpty(humanReadableMessage))
                {
                    string remedy = ProcessDockRemedy(Data);
                    // With an empty remedy the result still ends in the joining space.
                    retVal = humanReadableMessage + " " + remedy;
                }

                return retVal;
            }
        }

        public DockAlert(ushort[] data) : base(data)
        {
        }

        private string ProcessDockRemedy(ushort[] data)
        {
            string retVal = string.Empty;

            DockRemedy dockRemedy = (DockRemedy)data[UserMessageDataLayout.Remedy];

            // Other remedy bits are ignored. For example, a Remedy word of 0x11 (reseat system
            // info plus attach power adapter) yields only the power-adapter text.
            if (dockRemedy.HasFlag(DockRemedy.AttachPowerAdapterToDockingStation))
            {
                retVal = StringFinder.FindStringResource(DockRemedy.AttachPowerAdapterToDockingStation);
            }

            return retVal;
        }
    }
}

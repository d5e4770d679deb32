/*
 * Subscribes to BIOSEvent instances in the root\wmi namespace, splits each event's byte payload
 * into records, and raises UserMessageArrived for each user message record. The bytes are read as
 * little-endian 16-bit words. Each record starts with a length word, followed by the event type
 * and the payload.
 */
using Torritix.Obviria.Logger;
using System;
using System.Collections.Generic;
using System.Management;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert
{
    /// <summary>
    /// Wmi bios event
    /// </summary>
    class WmiBiosEventListener
    {
        private ManagementEventWatcher _biosEventWatcher;

        /// <summary>
        /// Only UserMessage records are forwarded; records of the other types are stepped over.
        /// </summary>
        private enum BiosEventType : UInt16
        {
            KeyOrButton = 0x10,
            StatusChange = 0x11,
            UserMessage = 0x12,
            ThermalEvent = 0x13
        }

        public event EventHandler<UInt16[]> UserMessageArrived;

        public WmiBiosEventListener()
        {
            var managementScope = new ManagementScope("root\\wmi");
            var query = new WqlEventQuery("SELECT * FROM BIOSEvent");
            try
            {
                _biosEventWatcher = new ManagementEventWatcher(managementScope, query);
                _biosEventWatcher.EventArrived += BiosEventArrived;
                _biosEventWatcher.Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Callback to handle bios event raised event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BiosEventArrived(object sender, EventArrivedEventArgs e)
        {
            // Events without a Data object or a Bytes value are ignored.
            ManagementBaseObject dataObject = e.NewEvent.GetPropertyValue("Data") as ManagementBaseObject;

            if (dataObject == null)
            {
                return;
            }

            if (dataObject.GetPropertyValue("Bytes") == null)
            {
                return;
            }

            var data = (byte[])dataObject.GetPropertyValue("Bytes");
            var unicodeData = new List<ushort>();
            // Pairs bytes little-endian, so the bytes 0x12, 0x00 give 0x0012; an odd trailing byte
            // is dropped.
            for (var i = 0; i < data.Length - 1; i += 2)
            {
                int unicode = data[i + 1];
                unicode <<= 8;
                unicode += data[i];
                unicodeData.Add((ushort)unicode);
            }

            var exit = false;
            var index = 0;
            // Continues while at least a length word and a type word remain. The length counts the
            // type word plus the payload, not itself. For example, the words 3, 0x12, 7, 9, 0
            // yield the payload [7, 9], then the zero length stops the loop.
            while (!exit && index < unicodeData.Count - 1)
            {
                int length = unicodeData[index++];
                if (length == 0)
                {
                    exit = true;
                }
                else
                {
                    BiosEventType events = (BiosEventType)unicodeData[index];
                    switch (events)
                    {
                        case BiosEventType.UserMessage:
                            // The declared length must fit within the remaining words, otherwise
                            // GetRange throws on this WMI callback.
                            UserMessageArrived?.Invoke(this, unicodeData.GetRange(index + 1, length - 1).ToArray());
                            break;
                    }

                    index += length;
                }
            }
        }
    }
}

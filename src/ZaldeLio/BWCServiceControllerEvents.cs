/*
 * Turns notifications from the MibeNo network manager into .NET events. The sink implements the
 * MibeNo event interface explicitly, wraps each callback's raw arguments in an EventArgs subclass,
 * and invokes whichever handler delegate has been assigned to its internal fields.
 */
namespace ZaldeLio
{
    using System;
    using MibeNo;

    public class NetworkInterfaceConnectedEventArgs : EventArgs
    {
        public string ID { get; private set; }
        public INetworkInterfaceType NetworkInterfaceType { get; private set; }
        public bool Connected { get; private set; }
        #region Constructors/Destructor
        internal NetworkInterfaceConnectedEventArgs(string strID, INetworkInterfaceType networkInterfaceType, bool bConnected)
        {
            ID = strID;
            NetworkInterfaceType = networkInterfaceType;
            Connected = bConnected;
        }
        #endregion Constructors/Destructor
    }
    public class NetworkInfoChangedEventArgs : EventArgs
    {
        public string MACAddress { get; private set; }
        #region Constructors/Destructor
        internal NetworkInfoChangedEventArgs(string strMACAddress)
        {
            MACAddress = strMACAddress;
        }
        #endregion Constructors/Destructor
    }
    internal class BWCServiceControllerEventSink : MibeNo._INetworkManagerEvents
    {
        /// <summary>
        /// Assigned by owning code; while a handler is null, its notification is dropped without
        /// error.
        /// </summary>
        internal EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnectedEventHandler;
        internal EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChangedEventHandler;

        void MibeNo._INetworkManagerEvents.NetworkInterfaceConnected(string strID, int iNetworkInterfaceType, bool bConnected)
        {
            if (NetworkInterfaceConnectedEventHandler != null)
            {
                // NetworkInterfaceType splits the raw int into type and device parts before
                // subscribers see it. The sender passed to subscribers is this sink.
                NetworkInterfaceConnectedEventHandler(this, new NetworkInterfaceConnectedEventArgs(strID, new NetworkInterfaceType(iNetworkInterfaceType), bConnected));
            }
        }
        void MibeNo._INetworkManagerEvents.NetworkInfoChanged(string strMACAddress)
        {
            if (NetworkInfoChangedEventHandler != null)
            {
                NetworkInfoChangedEventHandler(this, new NetworkInfoChangedEventArgs(strMACAddress));
            }
        }
    }
}

namespace MibeNo
{
    public partial class NetworkManagerClass
    {
        public virtual extern event _INetworkManagerEvents_NetworkInterfaceConnectedEventHandler NetworkInterfaceConnected;

        public virtual extern event _INetworkManagerEvents_NetworkInfoChangedEventHandler NetworkInfoChanged;
    }
}

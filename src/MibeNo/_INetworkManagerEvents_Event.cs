using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComVisible(false)]
    public interface _INetworkManagerEvents_Event
    {
        event _INetworkManagerEvents_NetworkInterfaceConnectedEventHandler NetworkInterfaceConnected;

        event _INetworkManagerEvents_NetworkInfoChangedEventHandler NetworkInfoChanged;
    }
}

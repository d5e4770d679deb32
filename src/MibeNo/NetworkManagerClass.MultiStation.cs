using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    public partial class NetworkManagerClass
    {
        [DispId(11)]
        public virtual extern int MultiStationCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        public virtual extern event _INetworkManagerEvents_NetworkInterfaceConnectedEventHandler NetworkInterfaceConnected;

        public virtual extern event _INetworkManagerEvents_NetworkInfoChangedEventHandler NetworkInfoChanged;
    }
}

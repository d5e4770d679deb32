using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("ED99172A-4AEA-46B7-885E-CB4188B62530")]
    [CoClass(typeof(NetworkManagerClass))]
    public interface NetworkManager : INetworkManager, _INetworkManagerEvents_Event
    {
    }
}

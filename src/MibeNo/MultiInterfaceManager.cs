using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("A4ACC59F-FF6C-43CD-8674-30FED90E592F")]
    [CoClass(typeof(MultiInterfaceManagerClass))]
    public interface MultiInterfaceManager : IMultiInterfaceManager
    {
    }
}

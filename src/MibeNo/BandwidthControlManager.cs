using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("EC4096D7-42B2-4366-811A-92FF59D84FA7")]
    [CoClass(typeof(BandwidthControlManagerClass))]
    public interface BandwidthControlManager : IBandwidthControlManager
    {
    }
}

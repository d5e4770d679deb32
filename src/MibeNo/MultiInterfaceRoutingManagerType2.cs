using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("546D4EA9-F3AF-484B-956E-74702DF1093B")]
    [CoClass(typeof(MultiInterfaceRoutingManagerType2Class))]
    public interface MultiInterfaceRoutingManagerType2 : IMultiInterfaceRoutingManagerType2
    {
    }
}

using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("1B2A0F0C-2731-4ABD-98C2-72EB02F185FB")]
    [CoClass(typeof(MultiInterfaceRoutingManagerType1Class))]
    public interface MultiInterfaceRoutingManagerType1 : IMultiInterfaceRoutingManagerType1
    {
    }
}

using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("DB7A2977-559A-49A8-938B-97E3BE480AD8")]
    [CoClass(typeof(ServiceManagerClass))]
    public interface ServiceManager : IServiceManager
    {
    }
}

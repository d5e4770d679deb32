using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("55BC215D-8B04-422F-9B78-946CA5DF6C12")]
    [CoClass(typeof(SpeedTestManagerClass))]
    public interface SpeedTestManager : ISpeedTestManager
    {
    }
}

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    public partial class SpeedTestManagerClass
    {
        [DispId(4)]
        public virtual extern bool IsRunning
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}

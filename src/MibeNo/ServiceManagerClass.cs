using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    public partial class ServiceManagerClass
    {
        [DispId(2)]
        public virtual extern int DriverState
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}

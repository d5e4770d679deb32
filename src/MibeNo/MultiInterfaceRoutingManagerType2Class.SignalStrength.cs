using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    public partial class MultiInterfaceRoutingManagerType2Class
    {
        [DispId(6)]
        public virtual extern int SignalStrengthMinimum
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }
}

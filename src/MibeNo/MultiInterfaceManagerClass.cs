using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    public partial class MultiInterfaceManagerClass
    {
        [DispId(1)]
        public virtual extern bool MultiInterfaceEnabled
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(2)]
        public virtual extern int MultiInterfaceRoutingManagerType
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(4)]
        public virtual extern bool MultiInterfaceSmartRedirectionEnabled
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }
}

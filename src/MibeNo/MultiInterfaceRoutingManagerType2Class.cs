/*
 * Declares a creatable COM class whose extern methods the runtime forwards to the native object
 * created from its GUID. It repeats the three routing members of
 * MultiInterfaceRoutingManagerType1Class under the same DispIds 1 to 3. It adds DispIds 4 and 5,
 * which read and write a single SafeArray of ints. Arrays cross as SAFEARRAYs of VT_I4 or VT_BSTR,
 * and a failing HRESULT from any call reaches the caller as an exception.
 */
using System.Runtime.InteropServices;

namespace MibeNo {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("8B59E224-0FC6-4643-A378-39F1B934D63D")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public partial class MultiInterfaceRoutingManagerType2Class : IMultiInterfaceRoutingManagerType2, MultiInterfaceRoutingManagerType2 {

        /// <summary>
        /// There is no managed body: InternalCall with ComImport makes the runtime dispatch the
        /// call to the COM object, so this declaration's signature must match the native method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern void Clear();

        /// <summary>
        /// The signature matches the Type1 class member for member. The three out arrays are
        /// separate SAFEARRAYs, and nothing here ties their lengths together.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void GetPriorityRouting(
            [System.Runtime.InteropServices.In()] bool bActive,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArraylPriority,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayNetworkInterfaceMACAddress);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void SetPriorityRouting(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] int[] pArraylPriority,
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] int[] pArrayNetworkInterfaceType,
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] string[] pArrayNetworkInterfaceMACAddress);

        /// <summary>
        /// The only output is one VT_I4 SAFEARRAY, which the marshaller turns into an int[]. The
        /// COM object decides what the elements mean and their order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void GetTypeOrder(
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType);

        /// <summary>
        /// Accepts the same array shape that GetTypeOrder returns; the managed int[] is marshalled
        /// as a VT_I4 SAFEARRAY.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void SetTypeOrder(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] int[] pArrayNetworkInterfaceType);
    }
}

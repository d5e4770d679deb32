using System.Runtime.InteropServices;
using Torritix.Obviria.Interop;

namespace MibeNo
{
    [ComImport]
    [Guid("DE1724BD-429C-48E0-B962-4606399663FC")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    public interface ICategoriesManager
    {
        [DispId(1)]
        void ClearCategories();
        [DispId(2)]
        void GetCategoryList([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")] out string[] ppArrayName);
        [DispId(3)]
        void GetCategoryRule([In][MarshalAs(UnmanagedType.BStr)] string bstrCategory, out bool pbHidden, out bool pbPinned, out int plPriority, out int plBandwidthUp, out int plBandwidthDown);
        [DispId(4)]
        void SetCategoryRule([In][MarshalAs(UnmanagedType.BStr)] string bstrCategory, [In] bool bHidden, [In] bool bPinned, [In] int lPriority, [In] int lBandwidthUp, [In] int lBandwidthDown);
    }
}

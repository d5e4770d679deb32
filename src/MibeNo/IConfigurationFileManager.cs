using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("D2C9E9FB-4755-46D4-A535-47F7BFDAB47D")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    public interface IConfigurationFileManager
    {
        [DispId(1)]
        string CurrentProfile { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(2)]
        void DownloadDataFiles();
    }
}

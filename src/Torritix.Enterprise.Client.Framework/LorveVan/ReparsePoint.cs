/*
 * Wraps one file or directory path and uses the Win32 functions CreateFile and DeviceIoControl to
 * read or remove that entry's reparse point. The path is fixed when the object is built from a
 * FileInfo or DirectoryInfo. GetReparseTag opens the entry itself rather than its target, asks for
 * its reparse data and returns the tag, or 0 when nothing could be read. IsSymlink compares that
 * tag with the symbolic link and mount point tags. Delete sends the same tag back in a delete
 * request.
 */
using Torritix.Obviria.FrameworkCore.Unmanaged;
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace LorveVan
{
    /// <summary>
    /// Exposes methods for managing .Net reparse points.
    /// </summary>
    public sealed class ReparsePoint
    {
        #region Interop

        /// <summary>
        /// Access rights passed to CreateFile; GetReparseTag asks for read and Delete asks for
        /// write.
        /// </summary>
        [Flags]
        private enum EDesiredAccess : uint
        {
            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
            GenericExecute = 0x20000000,
            GenericAll = 0x10000000
        }

        /// <summary>
        /// Both openers allow read, write and delete sharing, so the write handle that Delete holds
        /// does not block the second open made inside GetReparseTag.
        /// </summary>
        [Flags]
        private enum EShareMode : uint
        {
            FileShareNone = 0x00000000,
            FileShareRead = 0x00000001,
            FileShareWrite = 0x00000002,
            FileShareDelete = 0x00000004
        }

        [Flags]
        private enum EFlagsAndAttributes : uint
        {
            // read-only (used to work around the read-only folder removal problem)
            Readonly = 0x00000001,

            // it does not name system folder under %Local%, for example, %Local%\Google
            Hidden = 0x00000002,
            System = 0x00000004,
            Directory = 0x00000010,
            Archive = 0x00000020,
            Device = 0x00000040,
            Normal = 0x00000080,
            Temporary = 0x00000100,
            SparseFile = 0x00000200,
            ReparsePoint = 0x00000400,
            Compressed = 0x00000800,
            Offline = 0x00001000,
            NotContentIndexed = 0x00002000,
            Encrypted = 0x00004000,
            Write_Through = 0x80000000,
            Overlapped = 0x40000000,
            NoBuffering = 0x20000000,
            RandomAccess = 0x10000000,
            SequentialScan = 0x08000000,
            DeleteOnClose = 0x04000000,
            /// <summary>
            /// Without this flag CreateFile cannot return a handle to a directory.
            /// </summary>
            BackupSemantics = 0x02000000,
            PosixSemantics = 0x01000000,
            /// <summary>
            /// Opens the reparse point itself instead of following it to its target, so the entry's
            /// own tag is read or removed.
            /// </summary>
            OpenReparsePoint = 0x00200000,
            OpenNoRecall = 0x00100000,
            FirstPipeInstance = 0x00080000
        }

        /// <summary>
        /// Both callers use OpenExisting, so a missing path fails instead of being created.
        /// </summary>
        private enum ECreationDisposition : uint
        {
            New = 1,
            CreateAlways = 2,
            OpenExisting = 3,
            OpenAlways = 4,
            TruncateExisting = 5
        }

        /// <summary>
        /// With sequential layout the header fields take 4 + 6 × 2 = 16 bytes, so Marshal.SizeOf
        /// gives 16 + 1024 = 1040 bytes for the whole structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct REPARSE_DATA_BUFFER
        {

            public uint ReparseTag;
            public ushort ReparseDataLength;
            public ushort Reserved;
            public ushort SubstituteNameOffset;
            public ushort SubstituteNameLength;
            public ushort PrintNameOffset;
            public ushort PrintNameLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)BUFFER_SIZE)]
            public byte[] PathBuffer;

        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateFile(
           string lpFileName,
           EDesiredAccess dwDesiredAccess,
           EShareMode dwShareMode,
           IntPtr lpSecurityAttributes,
           ECreationDisposition dwCreationDisposition,
           EFlagsAndAttributes dwFlagsAndAttributes,
           IntPtr hTemplateFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool DeviceIoControl(
            IntPtr hDevice,
            uint dwIoControlCode,
            IntPtr InBuffer,
            int nInBufferSize,
            IntPtr OutBuffer,
            int nOutBufferSize,
            out int pBytesReturned,
            IntPtr lpOverlapped);

        /// <summary>
        /// Fixes the marshalled size of PathBuffer, which in turn sets the output buffer size
        /// passed to FSCTL_GET_REPARSE_POINT.
        /// </summary>
        private const uint BUFFER_SIZE = 1024;
        private const uint IO_REPARSE_TAG_MOUNT_POINT = 0xA0000003;
        private const uint IO_REPARSE_TAG_SYMLINK = 0xA000000C;
        private const int FSCTL_DELETE_REPARSE_POINT = 0x000900AC;
        private const int FSCTL_GET_REPARSE_POINT = 0x000900A8;
        
        #endregion

        #region Fields

        /// <summary>
        /// Full path captured at construction; each method reopens the entry by this string.
        /// </summary>
        private readonly string _Path;

        #endregion

        #region Constructors
        
        internal ReparsePoint(DirectoryInfo directoryInfo)
        {
            _Path = directoryInfo.FullName;
        }

        internal ReparsePoint(FileInfo fileInfo)
        {
            _Path = fileInfo.FullName;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a value that indicates whether the path is a symlink (or mount point).
        /// </summary>
        /// <returns>True if the path is a symlink (or mount point), false otherwise</returns>
        public bool IsSymlink()
        {
            uint tag = GetReparseTag();
            // Mount points count as symlinks too; a tag of 0, which is returned for an entry that
            // is not a reparse point or cannot be opened, gives false.
            return tag == IO_REPARSE_TAG_SYMLINK || tag == IO_REPARSE_TAG_MOUNT_POINT;
        }

        /// <summary>
        /// Deletes the reparse point tag of the path.
        /// </summary>
        /// <returns>True if the operation succeeds, false otherwise</returns>
        public bool Delete()
        {
            // SafeFileHandle is created with ownsHandle true, so the handle is closed when the
            // block ends, even if CreateFile failed and returned an invalid handle.
            using (var fileHandle = new SafeFileHandle(CreateFile(_Path,
                EDesiredAccess.GenericWrite,
                EShareMode.FileShareRead | EShareMode.FileShareWrite | EShareMode.FileShareDelete,
                IntPtr.Zero,
                ECreationDisposition.OpenExisting,
                EFlagsAndAttributes.BackupSemantics | EFlagsAndAttributes.OpenReparsePoint,
                IntPtr.Zero), true))
            {
                REPARSE_DATA_BUFFER dataBuffer = new REPARSE_DATA_BUFFER();

                // The delete request has to name the tag that is on the entry now, so it is read
                // here through a second handle while this one stays open.
                dataBuffer.ReparseTag = GetReparseTag();
                // A delete request carries only the header, with a zero data length.
                dataBuffer.ReparseDataLength = 0;
                dataBuffer.PathBuffer = new byte[BUFFER_SIZE];
                bool result = false;

                using (HGlobalStructure<REPARSE_DATA_BUFFER> hGlobal = new HGlobalStructure<REPARSE_DATA_BUFFER>(ref dataBuffer))
                {
                    int bytesReturned;
                    // The input size of 8 covers only ReparseTag, ReparseDataLength and Reserved
                    // (4 + 2 + 2 bytes), so the PathBuffer bytes are not sent.
                    result = DeviceIoControl(fileHandle.DangerousGetHandle(),
                        FSCTL_DELETE_REPARSE_POINT,
                        (IntPtr)hGlobal,
                        8,
                        IntPtr.Zero,
                        0,
                        out bytesReturned,
                        IntPtr.Zero);
                }
                
                // This is false when the handle could not be opened or the control call failed;
                // failures are not thrown as exceptions.
                return result;
            }
        }

        private uint GetReparseTag()
        {
            uint retVal = 0;

            // Read access with OpenReparsePoint reads the entry's own reparse data, not the data
            // of its target.
            using (var fileHandle = new SafeFileHandle(CreateFile(_Path,
                EDesiredAccess.GenericRead,
                EShareMode.FileShareRead | EShareMode.FileShareWrite | EShareMode.FileShareDelete,
                IntPtr.Zero,
                ECreationDisposition.OpenExisting,
                EFlagsAndAttributes.BackupSemantics | EFlagsAndAttributes.OpenReparsePoint,
                IntPtr.Zero), true))
            {
                REPARSE_DATA_BUFFER directoryInformation = new REPARSE_DATA_BUFFER();

                using (HGlobalStructure<REPARSE_DATA_BUFFER> hGlobal = new HGlobalStructure<REPARSE_DATA_BUFFER>(ref directoryInformation))
                {
                    int bytesReturned;
                    // The output buffer size is the full marshalled size of the structure, 1040
                    // bytes.
                    if (DeviceIoControl(fileHandle.DangerousGetHandle(),
                        FSCTL_GET_REPARSE_POINT,
                        IntPtr.Zero,
                        0,
                        (IntPtr)hGlobal,
                        Marshal.SizeOf(directoryInformation),
                        out bytesReturned,
                        IntPtr.Zero))
                    {
                        // Only the tag field is read back; the name offsets and the path bytes are
                        // ignored.
                        retVal = hGlobal.AsStructure().ReparseTag;
                    }
                }
            }

            // A value of 0 means no tag could be read.
            return retVal;
        }

        #endregion

    }
}

using System.Runtime.InteropServices;

namespace RalveZa.BiosIntf
{
    /// <summary>
    /// Enumeration of BIOS interface function results.
    /// </summary>
    public enum BiosIntfStatus
    {
        /// <summary>
        /// Native calls return these values directly, so each number must match the native status
        /// code. Don't renumber or reorder them.
        /// </summary>
        SUCCESS = 0,                // Request succeeded
        FAILURE = 1,                // Request failed
        FUNCTION_ERROR = 2,         // An error occurred during the function execution
        FUNC_NOT_SUPPORTED = 3,     // The function is not supported
        FUNC_NOT_EXECUTED = 4,      // The specific function was not executed in BIOS
        OUTPUT_BUFF_FORMAT_ERR = 5, // Output buffer format error
        BUFFER_TOO_SMALL = 6,       // The output buffer is too small
        INVALID_SECURITY_KEY = 7,   // Input invalid security key
        SYSTEM_BUSY = 8,            // System is busy
        COM_FAILURE = 9,            // Lower level layer failure
        ACPI_DATA_ERR = 10,         // ACPI data layout error
        NO_BIOS_TABLES = 11,        // No BIOS tables detected on the system
        AUTHENTICATION_ERROR = 12,  // Authentication Error
        PRIVILEGE_ERROR = 13,       // Privilege error
        LOAD_LIB_ERROR = 14,        // Failed to load library
        BIOS_COMM_ERROR = 15,       // BIOS communication error
        ACPI_NOT_SUPPORTED = 16,    // ACPI is not supported
        NOT_PROCESSED = 17,         // Failure to process the request
        ACCESS_DENIED = 18,         // Access denied
        INVALID_PARAM = 19,         // Invalid parameter passed to function
        ACCESS_FAILURE = 20,        // Access failure
    }

    /// <summary>
    /// Members take implicit values 0 to 4 and travel inside MarshalBiosData. Inserting a member
    /// shifts every later value.
    /// </summary>
    public enum SecKeyParam
    {
        NONE = 0,
        ARG1,
        ARG2,
        ARG3,
        ARG4,
    }

    /// <summary>
    /// Structure that will be passed to the BIOS wrapper.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct MarshalBiosData
    {
        /// <summary>
        /// With Pack = 1 and sequential layout, field order and size must match the native
        /// structure exactly. Eight 4-byte fields plus the int-sized skpArg give 36 bytes.
        /// </summary>
        public uint cbArg1;  // DWORD - Argument 1
        public uint cbArg2;  // DWORD - Argument 2
        public uint cbArg3;  // DWORD - Argument 3
        public uint cbArg4;  // DWORD - Argument 4
        /// <summary>
        /// Unlike the other fields, this one is signed, so a native value above 0x7FFFFFFF reads
        /// back as negative.
        /// </summary>
        public int cbRes1;  // Result 1
        public uint cbRes2;  // DWORD - Result 2
        public uint cbRes3;  // DWORD - Result 3
        public uint cbRes4;  // DWORD - Result 4
        public SecKeyParam skpArg;
    }

    /// <summary>
    /// Enumeration of BIOS password types.
    /// </summary>
    public enum PwdType
    {
        /// <summary>
        /// Members take implicit values 0 to 7 and are passed straight to the native ExecuteDACI.
        /// Adding a member in the middle changes the meaning of later ones.
        /// </summary>
        NONE = 0,       // No type
        USER,           // User password
        ADMIN,          // Admin password
        BOTH,           // Both user and admin passwords
        HDD,            // HDD password
        HDDandADMIN,    // HDD password + admin password
        HDDandUSER,     // HDD password + user password
        TRIPLE          // HDD password + admin password + user password
    }
}

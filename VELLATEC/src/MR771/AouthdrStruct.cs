/*
 * Declares a packed, sequential layout whose only field is a fixed 44-byte array.
 */
using System.Runtime.InteropServices;

namespace VELLATEC.MR771
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct AouthdrStruct
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)]
        private byte[] version;
    }
}

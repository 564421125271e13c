/*
 * Declares a packed, sequentially laid out struct whose only field is a 44-byte inline array.
 */
namespace VELLATEC.VELLATECMr731
{
    using System.Runtime.InteropServices;
    using LANNOLIO;
    using VELLATEC.HelperClasses;


    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct aouthdr
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)]
        private byte[] version;
    }
}

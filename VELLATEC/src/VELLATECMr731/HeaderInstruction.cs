using System;
using System.Runtime.InteropServices;
using System.Text;
using Unicon.Common.Connection;
using VELLATEC.HelperClasses;
using VELLATEC.MR771;

namespace VELLATEC.VELLATECMr731
{
    /// <summary>
    /// First code block of an MR731 program: the same ten-word preamble as the MR771 family, then
    /// the signature text in the aouthdr layout (44 ASCII bytes, two per word, low byte first).
    /// The MR731 signature is not in the sources: MR731_HDR follows the pattern of the family's
    /// texts and is not checked against a device.
    /// </summary>
    internal class HeaderInstruction : BlockInstruction
    {
        private const string MR731_HDR = "MR731 LOGIKA PROG VER. 00001 SUBVER. 00001  ";
        private readonly double _version;

        public HeaderInstruction(string sName, double version) : base(sName, null)
        {
            _version = version;
            _blockSize = 10 + Marshal.SizeOf(typeof(aouthdr)) / 2;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            var buff = new UInt16[_blockSize];
            buff[0] = 1234;
            buff[8] = (UInt16)Marshal.SizeOf(typeof(aouthdr));
            byte[] bytes = Encoding.ASCII.GetBytes(MR731_HDR);
            for (int i = 0; i < buff[8] / 2; i++)
            {
                buff[10 + i] = Common.TOWORD(bytes[2 * i + 1], bytes[2 * i]);
            }
            return buff;
        }
    }
}

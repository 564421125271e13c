/*
 * Builds the program header block: ten fixed words followed by an ASCII identification text chosen
 * from the device name and the version number. The block is ten words plus half the byte size of
 * AouthdrStruct. Word 8 stores that byte size, and the copy loop uses it to take exactly that many
 * bytes of text, two per word. Make calls AddHeaderAndExitInstruction to add this block, so it is
 * placed and generated with the rest of the project.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using VELLATEC.HelperClasses;
using Unicon.Common.Connection;

namespace VELLATEC.MR771
{
    internal class HeaderInstruction : BlockInstruction
    {
        private const string MR771_HDR1 = "MR771 LOGIKA PROG VER. 00001 SUBVER. 00001  ";
        private const string MR771_HDR2 = "MR771 LOGIKA PROG VER. 00001 SUBVER. 00002  ";
        private const string MR761OBR_HDR = "MR761OBR LOG PROG VER. 00001 SUBVER. 00001  ";
        private const string MR761_HDR = "MR76X LOGIKA PROG VER. 00001 SUBVER. 00001  ";
        private const string MR801_HDR = "MR801 LOGIKA PROG VER. 00001 SUBVER. 00001  ";
        private const string MR901_HDR = "MR901 LOGIKA PROG VER. 00001 SUBVER. 00001  ";
        private const string MR761OBRNEW_HDR = "MR761OBR LOGIKA PROG VER. 00001 SUBVER 00002  ";
        readonly double _version;
        private string _devName;

        public HeaderInstruction(string sName, string devName, double version) : base(sName, null)
        {
            _devName = devName;
            _version = version;
            // Integer division applies before the addition, so a 40-byte struct would give 10 + 20
            // = 30 words.
            _blockSize = (UInt16)(10 + Marshal.SizeOf(typeof(AouthdrStruct)) / 2);
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            var _buff = new UInt16[_blockSize];
            _buff[0] = 1234;
            _buff[1] = 0;
            _buff[2] = 0;
            _buff[3] = 0;
            _buff[4] = 0;
            _buff[5] = 0;
            _buff[6] = 0;
            _buff[7] = 0;
            _buff[8] = (UInt16)Marshal.SizeOf(typeof(AouthdrStruct));
            _buff[9] = 0;
            // Device names that no case matches keep this first MR771 text.
            string text = MR771_HDR1;
            switch (_devName)
            {
                case "MR771":
                    // Example: MR771 at version 1.02 or higher gets the SUBVER 00002 text, while
                    // 1.01 keeps the default.
                    if (_version >= 1.02)
                        text = MR771_HDR2;
                    break;
                case "MR761OBR":
                    // There are three version bands. Below 3.0 the block uses MR761OBR_HDR, from
                    // 3.0 up to but not including 3.12 it uses MR761OBRNEW_HDR, and from 3.12 on
                    // it uses the shared MR76X text. For example, 3.05 selects MR761OBRNEW_HDR.
                    if (_version < 3.0)
                    {
                        text = MR761OBR_HDR;
                        break;
                    }
                    else if (_version < 3.12)
                    {
                        text = MR761OBRNEW_HDR;
                        break;
                    }
                    text = MR761_HDR;                    
                    break;
                case "MR761":
                case "MR762":
                case "MR763":
                    text = MR761_HDR;
                    break;
                // MR741 shares the MR76X text, and MR902 below shares the MR901 text.
                case "MR741":
                    text = MR761_HDR;
                    break;
                case "MR801":
                    text = MR801_HDR;
                    break;
                case "MR901":
                    text = MR901_HDR;
                    break;
                case "MR902":
                    text = MR901_HDR;
                    break;
            }

            byte[] bytes = Encoding.ASCII.GetBytes(text);
            // Each word packs two consecutive text bytes with Common.TOWORD, passing the odd-index
            // byte first and the even-index byte second, so word 10 takes bytes 1 and 0.
            for (int i = 0; i < _buff[8] / 2; i++)
            {
                _buff[10 + i] = Common.TOWORD(bytes[2 * i + 1], bytes[2 * i]);
            }
            return _buff;
        }
    }
}

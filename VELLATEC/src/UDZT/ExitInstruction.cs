/*
 * Emits the single code word 1 that ends a logic program; SourceInstruction's reader stops at the
 * first block header equal to 1.
 */
using VELLATEC.HelperClasses;

namespace VELLATEC.UDZT
{
    class ExitInstruction : InstructionsBase
    {
        private const ushort BinCode = 1; 
        private int _blockSize;

        public ExitInstruction(string sName)
            : base(sName)
        {
            _blockSize = 1;
        }

        public override string GenerateAsm(MemManager mm)
        {
            // The listing line shows this word's allocated address in four hex digits.
            string asm = "CODE 0x" + _memObject.Addr.ToString("X4") + ": EXIT();\n"; ;
            return asm;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[_blockSize];
            bin[0] = BinCode;
            return bin;
        }

        public override int GetBinSize()
        {
            return _memObject.Size;
        }

        public override void Locate(ref MemManager mm)
        {
            _memObject = mm.Allocate(MEMTYPE.CODE, _blockSize, segmentName + "_" + instructionName);
        }
    }
}

/*
 * Emits four words: code 15, the address of the variable on input pin 1 (0xFFFF if there is none),
 * the inOutType property, and a fixed 128.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.СompilationScheme.Instructions
{
    class JournalInstruction : BlockInstruction
    {

        public JournalInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 4;
        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new ushort[_blockSize];
            ret[0] = 15;
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[1].Name).Addr);
            ret[1] = bAdr;
            ret[2] = Convert.ToUInt16(_userData["inOutType"]);
            ret[3] = 128;
            return ret;
        }
       
    }
}

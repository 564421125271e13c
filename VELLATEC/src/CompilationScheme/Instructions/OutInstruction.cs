/*
 * Emits three words: code 4, the inOutType property, and the address of the variable on input pin
 * 1, or 0xFFFF when no variable of that name exists.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.СompilationScheme.Instructions
{
    class OutInstruction : BlockInstruction
    {
        public OutInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new ushort[_blockSize];
            ret[0] = 4;
            ret[1] = Convert.ToUInt16(_userData["inOutType"]);
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[1].Name).Addr);
            ret[2] = bAdr;

            return ret;
        }
    }
}

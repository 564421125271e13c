/*
 * Emits a three-word input block: a code word, a type word, and the address of the variable on
 * output pin 1, or 0xFFFF when no variable of that name exists.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.СompilationScheme.Instructions
{
    class InInstruction : BlockInstruction
    {
        public InInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new ushort[_blockSize];
            // Types below 96 give code 2 with the type unchanged; from 96 up the code is 3 and 96
            // is subtracted, so type 100 gives 3, 4. A missing or non-numeric inOutType throws.
            if(Convert.ToUInt16(_userData["inOutType"]) < 96 )
            {
                ret[0] = 2;
                ret[1] = Convert.ToUInt16(_userData["inOutType"]);
            }
            else
            {
                ret[0] = 3;
                ret[1] = (ushort)(Convert.ToUInt16(_userData["inOutType"])- 96);
            }
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + outputs[1].Name)==null)? 0xFFFF : mm.FindObject(_segmentName + "_" + outputs[1].Name).Addr);
            ret[2] = bAdr;

            return ret;
        }
       
    }
}

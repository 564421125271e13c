/*
 * Emits the same three-word layout as InInstruction. Here the code word comes from the baseNum
 * property and the type word is inOutType unchanged, followed by the address of the variable on
 * output pin 1 or 0xFFFF.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.СompilationScheme.Instructions
{
    class InInstructionV2 : BlockInstruction
    {
        public InInstructionV2(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new ushort[_blockSize];

            // Only baseNum 0 and 1 are handled; any other value leaves the first word at 0.
            switch(Convert.ToInt32(_userData["baseNum"]))
            {
                case 0:
                    ret[0] = 2;
                    break;
                case 1:
                    ret[0] = 3;
                    break;
            }

            ret[1] = Convert.ToUInt16(_userData["inOutType"]);
           
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + outputs[1].Name)==null)? 0xFFFF : mm.FindObject(_segmentName + "_" + outputs[1].Name).Addr);
            ret[2] = bAdr;

            return ret;
        }
       
    }
}

/*
 * Emits a three-word load block for one output pin: a code chosen by baseNum, then the inOutType
 * property, then the output's address.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// In
    /// </summary>
    internal class InInstruction : BlockInstruction
    {
        public InInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": " + "LDIN(";
            // Outputs are read by number from 1 to Count, so a gap in the numbering throws
            // KeyNotFoundException.
            for (int i = 1; i <= outputs.Count; i++)
            {
                asmCode = asmCode + outputs[i]._name + ":0x" + GetAddress(mm, outputs[i]).ToString("X4");
                asmCode = asmCode + "," + _userData["inOutType"];
            }

            asmCode = asmCode + ");\n";
            return asmCode;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // baseNum values 0 to 4 map to codes 2, 3, 4, 33 and 34, and any other value leaves
            // the code word 0. A missing baseNum key throws KeyNotFoundException.
            switch (Convert.ToInt32(_userData["baseNum"]))
            {
                case 0:
                    buff[0] = 2;
                    break;
                case 1:
                    buff[0] = 3;
                    break;
                case 2:
                    buff[0] = 4;
                    break;
                case 3:
                    buff[0] = 33;
                    break;
                case 4:
                    buff[0] = 34;
                    break;
            }
            buff[1] = Convert.ToUInt16(_userData["inOutType"]);
            buff[2] = GetAddress(mm, outputs[1]);
            return buff;
        }
    }
}

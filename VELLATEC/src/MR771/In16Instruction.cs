/*
 * Emits a three-word load block for one output pin, with the variant chosen by the baseNum
 * property. For baseNum 0 and 1 the second word is the inOutType property, and for baseNum 2 it is
 * the const property. The last word is the address of output 1.
 */
using System;
using VELLATEC.HelperClasses;
using Unicon.Common.Connection;

namespace VELLATEC.MR771
{
    /// <summary>
    /// In16
    /// </summary>
    internal class In16Instruction : BlockInstruction
    {
        public In16Instruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }

        public override string GenerateAsm(MemManager mm)
        {
            // baseNum is inserted into the mnemonic itself, so a baseNum of "1" produces LDIN116.
            string asmCode = $"CODE 0x{_memObject.Addr:X4}: LDIN{_userData["baseNum"]}16(";
            for (int i = 1; i <= outputs.Count; i++)
            {
                asmCode += outputs[i]._name + ":0x" + GetAddress(mm, outputs[i]).ToString("X4");
                if (Convert.ToUInt16(_userData["baseNum"]) == 2)
                    asmCode += "," + _userData["const"];
                else
                    asmCode += "," + _userData["inOutType"];
            }

            asmCode += ");\n";
            return asmCode;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // Example: baseNum 1 with inOutType 5 gives {20, 5, output address}. A baseNum outside
            // 0 to 2 leaves the first two words zero.
            switch (Convert.ToUInt16(_userData["baseNum"]))
            {
                case 0:
                    buff[0] = 19;
                    buff[1] = Convert.ToUInt16(_userData["inOutType"]);
                    break;
                case 1:
                    buff[0] = 20;
                    buff[1] = Convert.ToUInt16(_userData["inOutType"]);
                    break;
                case 2:
                    try
                    {
                        buff[0] = 21;
                        buff[1] = Convert.ToUInt16(_userData["const"]);
                    }
                    catch (Exception)
                    {
                        buff[1] = 0;
                    }
                    break;
            }

            buff[2] = GetAddress(mm, outputs[1]);
            return buff;
        }
    }

}

/*
 * Emits a three-word SVOUT block for input 1: code 5, then the inOutType property, then the
 * input's address. It matches the SVOUT16 layout except for the code word.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// Out
    /// </summary>
    internal class OutInstruction : BlockInstruction
    {
        public OutInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": " + "SVOUT(";
            // Inputs must be numbered from 1 without gaps, or the lookup throws
            // KeyNotFoundException.
            for (int i = 1; i <= inputs.Count; i++)
            {
                asmCode = asmCode + inputs[i]._name + ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
                asmCode = asmCode + "," + _userData["inOutType"];
            }

            asmCode = asmCode + ");\n";
            return asmCode;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            buff[0] = 5;
            buff[1] = Convert.ToUInt16(_userData["inOutType"]);
            buff[2] = GetAddress(mm, inputs[1]);
            return buff;
        }
    }
}

/*
 * Emits a three-word SVOUT16 block that writes input 1: code 22, then the inOutType property, then
 * the input's address.
 */
using System;
using VELLATEC.HelperClasses;
using Unicon.Common.Connection;

namespace VELLATEC.MR771
{
    /// <summary>
    /// Out16
    /// </summary>
    internal class Out16Instruction : BlockInstruction
    {
        public Out16Instruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": " + "SVOUT16(";
            // Each input is listed with the same inOutType value, although the binary uses input 1
            // only.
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
            buff[0] = 22;
            buff[1] = Convert.ToUInt16(_userData["inOutType"]);
            buff[2] = GetAddress(mm, inputs[1]);
            return buff;
        }
    }
}

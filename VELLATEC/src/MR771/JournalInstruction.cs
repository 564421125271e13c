/*
 * Emits journal blocks that record input 1: SYSJOURNAL with code 16 and ALMJOURNAL with code 17,
 * otherwise laid out the same. Each block is four words: the code, the input address, the
 * inOutType property and a final word of 1. The assembly text lists every input, each followed by
 * the same inOutType value, while the binary uses input 1 only.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// SYSJOURNAL
    /// </summary>
    internal class JournalInstruction : BlockInstruction
    {
        public JournalInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 4;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": " + "SYSJOURNAL(";
            // Inputs are read by number from 1 to Count, so a gap in the numbering throws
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
            // Example: input address 0x0040 with inOutType 3 gives {16, 0x0040, 3, 1}.
            buff[0] = 16;
            buff[1] = GetAddress(mm, inputs[1]);
            buff[2] = Convert.ToUInt16(_userData["inOutType"]);
            buff[3] = 1;
            return buff;
        }
    }

    /// <summary>
    /// ALMJOURNAL
    /// </summary>
    internal class AvaryJournalInstruction : BlockInstruction
    {
        public AvaryJournalInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 4;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": " + "ALMJOURNAL(";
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
            // This is the same layout as SYSJOURNAL; only the code word differs.
            buff[0] = 17;
            buff[1] = GetAddress(mm, inputs[1]);
            buff[2] = Convert.ToUInt16(_userData["inOutType"]);
            buff[3] = 1;
            return buff;
        }
    }
}

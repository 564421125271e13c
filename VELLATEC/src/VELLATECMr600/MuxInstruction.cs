/*
 * Turns a multiplexer block into assembly text and into a five-word binary encoding. Both forms
 * resolve each operand's address through the memory manager and flag operands whose option is not
 * "direct": the text form prefixes a '!' and the binary form sets bit 0x8000.
 */
namespace VELLATEC.VELLATECMr600
{
    using System;
    using VELLATEC.HelperClasses;
    class MuxInstruction : BlockInstruction
    {
        public MuxInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // Five 16-bit words: the constant first word plus four operand addresses.
            _blockSize = 5;
        }

        public override string GenerateAsm(MemManager mm)
        {
            // Example: block address 0x1A gives "CODE 0x001A: Mux(", since X4 pads to four hex
            // digits.
            string ret = "CODE 0x" + _memObject.Addr.ToString("X4") + ": Mux(";
            if (outputs[1].Option != "direct")
            {
                ret += "!";
            }
            ret += outputs[1].Name;
            ret += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            for (int i = 1; i <= inputs.Count; i++)
            {
                ret += ",";
                if (inputs[i].Option != "direct")
                {
                    ret += "!";
                }
                ret += inputs[i].Name;
                ret += ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }
            ret += ");\n";
            return ret;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] insbin = new UInt16[_blockSize];

            // Word 0 is always the constant 0xc, ahead of the operand words.
            insbin[0] = (UInt16)0xc;

            insbin[1] = GetAddress(mm, outputs[1]);
            if (outputs[1].Option != "direct")
            {
                // Bit 15 flags the operand, so address 0x0123 becomes 0x8123.
                insbin[1] |= (UInt16)0x8000;
            }
            // Input 3 comes first here, then inputs 1 and 2, unlike the text order.
            insbin[2] = GetAddress(mm, inputs[3]);
            if (inputs[3].Option != "direct")
            {
                insbin[2] |= (UInt16)0x8000;
            }
            insbin[3] = GetAddress(mm, inputs[1]);
            if (inputs[1].Option != "direct")
            {
                insbin[3] |= (UInt16)0x8000;
            }
            insbin[4] = GetAddress(mm, inputs[2]);
            if (inputs[2].Option != "direct")
            {
                insbin[4] |= (UInt16)0x8000;
            }
            return insbin;
        }
    }
}

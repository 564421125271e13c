/*
 * Provides the shared block layout for multi-input operators; subclasses such as AND, OR and XOR
 * set only AsmCode and BinCode. The block size is the input count plus two, and it is fixed only
 * once InstructionInit has read the pins. That call must therefore come before Locate reserves
 * code memory. Inverted pins are marked with '!' in the text and with bit 15 in the binary.
 */
using System;
using System.Xml;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// Простые логики
    /// </summary>
    internal class SimpleLogicInstruction : BlockInstruction
    {
        protected UInt16 BinCode;
        protected string AsmCode = "";

        public SimpleLogicInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 0;
        }

        public override void InstructionInit(XmlNode blockNode)
        {
            base.InstructionInit(blockNode);
            // Example: three inputs give five words: the code, the output address and one address
            // per input.
            _blockSize = inputs.Count + 2;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": ";
            asmCode += AsmCode + "(";
            // The input count comes first, so AND with inputs a and inverted b and output y reads
            // "AND(2,a:0x0010,!b:0x0011,y:0x0020);".
            asmCode += inputs.Count.ToString();
            for (int i = 1; i <= inputs.Count; i++)
            {
                asmCode += ",";
                if (inputs[i]._option != "direct")
                    asmCode += '!';
                asmCode += inputs[i]._name;
                asmCode = asmCode + ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }

            for (int i = 1; i <= outputs.Count; i++)
            {
                asmCode += ",";
                if (outputs[i]._option != "direct")
                    asmCode += '!';
                asmCode += outputs[i]._name;
                asmCode = asmCode + ":0x" + GetAddress(mm, outputs[i]).ToString("X4");
            }

            asmCode += ");\n";
            return asmCode;
            
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // The input count goes in the high byte, so AND (code 6) with three inputs gives 6 + 3
            // × 256 = 774.
            buff[0] = (UInt16)(BinCode + inputs.Count * 256);
            buff[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
            {
                buff[1] |= (UInt16)0x8000;
            }
            for (int i = 1; i <= inputs.Count; i++)
            {
                buff[1 + i] = GetAddress(mm, inputs[i]);
                if (inputs[i]._option != "direct")
                {
                    buff[1 + i] |= (UInt16)0x8000;
                }
            }
            return buff;
        }
    }
}

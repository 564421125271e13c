/*
 * Emits XOR, NOT, EXIT, MAX, MIN and the four arithmetic blocks. XOR, MAX, MIN, ADD and SUB reuse
 * the simple-logic layout unchanged and differ only in mnemonic and code. MUL and DIV keep that
 * layout but change what goes in the high byte of the first word. NOT and EXIT use fixed layouts
 * of their own.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// 
    /// XOR
    /// 
    /// </summary>
    internal class XorInstruction : SimpleLogicInstruction
    {
        public XorInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "XOR";
            BinCode = 8;
        }
    }
    
    /// <summary>
    /// 
    /// NOT
    /// 
    /// </summary>
    internal class NotInstruction : BlockInstruction
    {
        public NotInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": ";
            // NOT is written in the text as MOV with the output marked '!', and the input is never
            // marked.
            asmCode += "MOV(";
            asmCode += inputs[1]._name;
            asmCode = asmCode + ":0x" + GetAddress(mm, inputs[1]).ToString("X4");
            asmCode += ",";
            asmCode += '!';
            asmCode += outputs[1]._name;
            asmCode = asmCode + ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            asmCode += ");\n";
            return asmCode;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // The layout is code 9, the output address with bit 15 always set, then the input
            // address. The input's own option is ignored.
            buff[0] = 9;
            buff[1] = GetAddress(mm, outputs[1]);
            buff[1] |= (UInt16)0x8000;
            buff[2] = GetAddress(mm, inputs[1]);
            return buff;
        }
    }

    /// <summary>
    /// EXIT
    /// </summary>
    internal class ExitInstruction : SimpleLogicInstruction
    {
        /// <summary>
        /// This block is built with no schematic, and its one-word size is set here. If
        /// InstructionInit ran on it, the inputs + 2 size from SimpleLogicInstruction would replace
        /// this size.
        /// </summary>
        public ExitInstruction(string sName) : base(sName, null)
        {
            AsmCode = "EXIT";
            BinCode = 1;
            _blockSize = 1;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": ";
            asmCode += "EXIT();\n";
            return asmCode;

        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // This is the code word 1 alone, with nothing in the high byte.
            buff[0] = (UInt16)(BinCode);
            return buff;
        }
    }
    /// <summary>
    /// 
    /// MAX
    /// 
    /// </summary>
    internal class MaxInstruction : SimpleLogicInstruction
    {
        public MaxInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "MAX";
            BinCode = 27;
        }
    }
    /// <summary>
    /// 
    /// MIN
    /// 
    /// </summary>
    internal class MinInstruction : SimpleLogicInstruction
    {
        public MinInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "MIN";
            BinCode = 28;
        }
    }
    /// <summary>
    /// 
    /// Сложение (+)
    /// 
    /// </summary>
    internal class PlusInstruction : SimpleLogicInstruction
    {
        public PlusInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "ADD";
            BinCode = 23;
        }
    }
    /// <summary>
    /// 
    /// Вычитание (-)
    /// 
    /// </summary>
    internal class MinusInstruction : SimpleLogicInstruction
    {
        public MinusInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "SUB";
            BinCode = 24;
        }
    }
    /// <summary>
    /// 
    /// Умножение (*)
    /// 
    /// </summary>
    internal class MulInstruction : SimpleLogicInstruction
    {
        public MulInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "MUL";
            BinCode = 25;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // The shiftR property takes the high byte where other simple-logic blocks put the
            // input count, so shiftR 4 gives 25 + 1024 = 1049.
            buff[0] = (UInt16)(BinCode + Convert.ToUInt16(_userData["shiftR"]) * 256);
            buff[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
            {
                buff[1] |= (UInt16)0x8000;
            }
            // The block size is still inputs + 2 from InstructionInit, so the words after word 1
            // hold the input addresses.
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
    /// <summary>
    /// 
    /// Деление (/)
    /// 
    /// </summary>
    internal class DivInstruction : SimpleLogicInstruction
    {
        public DivInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "DIV";
            BinCode = 26;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // Unlike the base layout, the high byte stays zero, with no input count and no shift.
            buff[0] = BinCode;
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

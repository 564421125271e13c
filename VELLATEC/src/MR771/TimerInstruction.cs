/*
 * Emits the timer, RST, SRT, MUX, MUX16 and DESH blocks. Each class reads pins and user properties
 * filled in by BlockInstruction.InstructionInit and turns pin names into addresses with
 * GetAddress. In all of these layouts except MUX16, an address word gets bit 15 when its pin
 * option is not "direct". Timer, RST, SRT and MUX have fixed sizes. MUX16 and DESH size themselves
 * from their pin counts through RevreshConst, which must run after the pins are read and before
 * Locate.
 */
using System;
using System.Collections.Generic;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// 
    /// Таймер
    /// 
    /// </summary>
    internal class TimerInstruction : BlockInstruction
    {
        public TimerInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 6;
        }

        public override string GenerateAsm(MemManager mm)
        {
            // The text lists the input and then the output without '!' marks, although the binary
            // flags inverted pins.
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": ";
            asmCode += "Timer(";
            asmCode += inputs[1]._name;
            asmCode = asmCode + ":0x" + GetAddress(mm, inputs[1]).ToString("X4");
            asmCode += ",";
            asmCode += outputs[1]._name;
            asmCode = asmCode + ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            // Type and Time are copied as the raw property strings, without the scaling the binary
            // applies.
            asmCode = asmCode + ",Type:" + _userData["timerType"];
            asmCode = asmCode + ",Time:" + _userData["time"];
            asmCode += ");\n";

            return asmCode;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // timerType goes in the high byte, so timerType 1 gives 12 + 256 = 268.
            buff[0] = (UInt16)(12 + Convert.ToUInt16(_userData["timerType"]) * 256);
            // In the binary the output address comes before the input address, the reverse of the
            // text order.
            buff[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
            {
                buff[1] |= (UInt16)0x8000;
            }
            buff[2] = GetAddress(mm, inputs[1]);
            if (inputs[1]._option != "direct")
            {
                buff[2] |= (UInt16)0x8000;
            }
            // Time is parsed in the current culture, as the property dialog writes it, and scaled
            // by 100, then rounded, so 1,5 becomes 150; a result above 65535 wraps.
            buff[3] = (UInt16)Math.Round(Convert.ToDouble(_userData["time"]) * 100);
            // Words 4 and 5 are written as zero and complete the six words reserved in the
            // constructor.
            buff[4] = 0;
            buff[5] = 0;
            return buff;
        }
    }
    /// <summary>
    /// 
    /// RST
    /// 
    /// </summary>
    internal class RstInstruction : BlockInstruction
    {
        public RstInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": ";
            asmCode += "Rst(";
            // The output comes first, then every input in number order, each prefixed with '!'
            // when inverted.
            if (outputs[1]._option != "direct")
                asmCode += '!';
            asmCode += outputs[1]._name;
            asmCode = asmCode + ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            for (int i = 1; i <= inputs.Count; i++)
            {
                asmCode += ",";
                if (inputs[i]._option != "direct")
                    asmCode += '!';
                asmCode += inputs[i]._name;
                asmCode = asmCode + ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }

            asmCode += ");\n";
            return asmCode;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // The layout is code 11, the output, input 2, input 1 and a zero word. Input 2 comes
            // before input 1 here, unlike in the text, so both pins must exist.
            buff[0] = 11;
            buff[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
            {
                buff[1] |= (UInt16)0x8000;
            }
            buff[2] = GetAddress(mm, inputs[2]);
            if (inputs[2]._option != "direct")
            {
                buff[2] |= (UInt16)0x8000;
            }
            buff[3] = GetAddress(mm, inputs[1]);
            if (inputs[1]._option != "direct")
            {
                buff[3] |= (UInt16)0x8000;
            }
            buff[4] = 0;
            return buff;
        }
    }
    /// <summary>
    /// 
    /// SRT
    /// 
    /// </summary>
    internal class SrtInstruction : BlockInstruction
    {
        public SrtInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": ";
            asmCode += "Srt(";
            if (outputs[1]._option != "direct")
                asmCode += '!';
            asmCode += outputs[1]._name;
            asmCode = asmCode + ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            for (int i = 1; i <= inputs.Count; i++)
            {
                asmCode += ",";
                if (inputs[i]._option != "direct")
                    asmCode += '!';
                asmCode += inputs[i]._name;
                asmCode = asmCode + ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }

            asmCode += ");\n";
            return asmCode;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // 267 is 11 + 1 × 256: the same low byte as RST with 1 in the high byte. The remaining
            // words follow the RST layout.
            buff[0] = 267;
            buff[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
            {
                buff[1] |= (UInt16)0x8000;
            }
            buff[2] = GetAddress(mm, inputs[2]);
            if (inputs[2]._option != "direct")
            {
                buff[2] |= (UInt16)0x8000;
            }
            buff[3] = GetAddress(mm, inputs[1]);
            if (inputs[1]._option != "direct")
            {
                buff[3] |= (UInt16)0x8000;
            }
            buff[4] = 0;
            return buff;
        }
    }
    /// <summary>
    /// 
    /// MUX
    /// 
    /// </summary>
    internal class MuxInstruction : BlockInstruction
    {
        public MuxInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asmCode = "CODE " + "0x" + _memObject.Addr.ToString("X4") + ": ";
            asmCode += "Mux(";
            if (outputs[1]._option != "direct")
                asmCode += '!';
            asmCode += outputs[1]._name;
            asmCode = asmCode + ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            // Inputs are listed in dictionary enumeration order, not sorted by pin number.
            foreach(KeyValuePair<int,PinData> pinData in inputs)
            {
                asmCode += ",";
                if (pinData.Value._option != "direct")
                    asmCode += '!';
                asmCode += pinData.Value._name;
                asmCode = asmCode + ":0x" + GetAddress(mm, pinData.Value).ToString("X4");
            }

            asmCode += ");\n";
            return asmCode;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // The layout is code 13, the output, input 3, input 1, then input 2. All three inputs
            // must exist, or the lookup throws KeyNotFoundException.
            buff[0] = 13;
            buff[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
            {
                buff[1] |= (UInt16)0x8000;
            }
            buff[2] = GetAddress(mm, inputs[3]);
            if (inputs[3]._option != "direct")
            {
                buff[2] |= (UInt16)0x8000;
            }
            buff[3] = GetAddress(mm, inputs[1]);
            if (inputs[1]._option != "direct")
            {
                buff[3] |= (UInt16)0x8000;
            }
            buff[4] = GetAddress(mm, inputs[2]);
            if (inputs[2]._option != "direct")
            {
                buff[4] |= (UInt16)0x8000;
            }
            return buff;
        }
    }
    /// <summary>
    /// 
    /// MUX16
    /// 
    /// </summary>
    internal class Mux16Instruction : BlockInstruction
    {
        public Mux16Instruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // The input dictionary is still empty here, so this sets 2. RevreshConst later sizes
            // the block for the real input count.
            _blockSize = inputs.Count + 2;
        }
        public void RevreshConst()
        {
            // Call this after InstructionInit and before Locate, so the reserved code matches the
            // words GenerateBin writes.
            _blockSize = inputs.Count + 2;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // mask is multiplied into bits 8 upward and addr into bits 12 upward. For example,
            // mask 3 and addr 1 give 31 + 768 + 4096 = 4895.
            buff[0] = (UInt16)(31 + 256 * Convert.ToUInt16(_userData["mask"]) + 4096 * (Convert.ToUInt16(_userData["addr"])));
            // The key list records enumeration order so the last enumerated input can be told
            // apart from the rest.
            List<int> keyList = new List<int>();
            foreach (KeyValuePair<int, PinData> pinData in inputs)
            {
                keyList.Add(pinData.Key);
            }
            foreach (KeyValuePair<int, PinData> pinData in inputs)
            {
                // The last enumerated input goes to word 1, ahead of the output in word 2.
                if (pinData.Key == keyList[keyList.Count - 1])
                {
                    buff[1] = GetAddress(mm, pinData.Value);
                }
            }
            buff[2] = GetAddress(mm, outputs[1]);
            int i = 3;
            // The remaining inputs fill words from 3 in enumeration order, and none of them gets
            // bit 15. For example, four inputs make six words: the code, the last input, the
            // output and three other inputs.
            foreach (KeyValuePair<int, PinData> pinData in inputs)
            {
                if (pinData.Key != keyList[keyList.Count - 1])
                {
                    buff[i] = GetAddress(mm, pinData.Value);
                    ++i;
                }
            }
            return buff;
        }
    }
    /// <summary>
    /// 
    /// DESH
    /// 
    /// </summary>
    internal class DeshInstruction : BlockInstruction
    {
        public DeshInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // The output dictionary is empty at construction, so the size is 2 until RevreshConst
            // runs after the pins are read.
            _blockSize = outputs.Count + 2;
        }
        public void RevreshConst()
        {
            _blockSize = outputs.Count + 2;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // This uses the MUX16 packing with code 32, so mask 0 and addr 2 give 32 + 8192 =
            // 8224.
            buff[0] = (UInt16)(32 + 256 * Convert.ToUInt16(_userData["mask"]) + 4096 * (Convert.ToUInt16(_userData["addr"])));
            buff[1] = GetAddress(mm, inputs[1]);
            int i = 2;
            // Outputs fill words from 2 in enumeration order, so three outputs make a five-word
            // block.
            foreach(KeyValuePair<int,PinData> pinData in outputs)
            {
                buff[i] = GetAddress(mm, pinData.Value);
                if(pinData.Value._option != "direct")
                {
                    buff[i] |= (UInt16)0x8000;
                }
                ++i;
            }
            return buff;
        }
    }
}

/*
 * 16-bit multiplexer block. Its first word is opcode 31 with "mask" in bits 8–11 and "addr" in
 * bits 12–15. Then come the output address, the address of the input with the highest key, and the
 * remaining inputs in key order starting at 1. The listing prints the same order, and
 * InstructionInitFromBin reads the words back into pins.
 */
using System;
using System.Linq;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    internal class Mux16Instruction : BlockInstruction
    {
        public Mux16Instruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // One header word, one output word and one word per input; RevreshConst repeats this
            // once the inputs are filled.
            _blockSize = inputs.Count + 2;
            BlockType = "MS16";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Мультиплексор 16-тиразрядный";
            BlockPropType = "MS16";
            BlockName = "Mux16";
        }

        public void RevreshConst()
        {
            _blockSize = inputs.Count + 2;
        }

        public void InitBlockSize(ushort data)
        {
            // For a header of 0x2331 the count is 3, which gives 7 words: header, output, the
            // separate input and count+1 ordinary inputs.
            int count = (data >> 8) & 0x0F;
            _blockSize = count + 4;
        }

        public override string GenerateAsm(MemManager mm)
        {
            /*при прочтении .asm файла выяснить:
          байт кода к-ва переменных, маску, Адрес, выходную переменную, входные переменные*/
            string cur = "CODE 0x" + _memObject.Addr.ToString("X4") + ": MUX16(";
            // The listing starts with the "addr" setting and then the output.
            cur += _userData["addr"] + ",";
            cur += outputs[1]._name;
            cur += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            // The input with the largest key is printed right after the output; the others follow
            // in the collection's own order. With no inputs, Max throws.
            int maxIn = inputs.Keys.Max();
            cur += "," + inputs[maxIn]._name + ":0x" + GetAddress(mm, inputs[maxIn]).ToString("X4");
            foreach (var input in inputs)
            {
                if (input.Key == maxIn) continue;
                cur += ",";
                cur += input.Value._name;
                cur += ":0x" + GetAddress(mm, input.Value).ToString("X4");
            }

            cur += ");\n";
            return cur;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] cur = new ushort[_blockSize];
            // With mask 3 and addr 1, the header word is 31 + 768 + 4096 = 4895 (0x131F).
            cur[0] = (ushort) (31 + 256 * Convert.ToUInt16(_userData["mask"]) +
                               4096 * Convert.ToUInt16(_userData["addr"])); /*код команды*/
            cur[1] = GetAddress(mm, outputs[1]);
            cur[2] = GetAddress(mm, inputs.Last().Value);
            // Words from index 3 onward take the inputs with keys 1 to Count-1 in order, so each
            // of those keys has to exist.
            for (int i = 0; i < inputs.Count - 1; i++)
            {
                cur[3 + i] = GetAddress(mm, inputs[i + 1]);
            }


            return cur;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            int count = (data[0] >> 8) & 0x0F;
            int addr = (data[0] >> 12) & 0x0F;
            _userData.Add("mask", count.ToString("D"));
            _userData.Add("addr", addr.ToString("D"));
            _userData.Add("count", (count + 1).ToString("D"));
            // The output address is the word without bit 15, and the option is always the one for
            // false.
            outputs.Add(1, new PinData(GetVarName((ushort)(data[1] & 0x7FFF)), PinData.Option[false]));
            // Every word after the first three is one ordinary input; the input read from word 2
            // takes key inputNum + 2, and each address is its word without the inversion bit.
            int inputNum = data.Length - 3;
            inputs.Add(inputNum + 2, new PinData(GetVarName((ushort)(data[2] & 0x7FFF)), PinData.Option[false]));
            for (int i = 0; i < inputNum; i++)
            {
                inputs.Add(i + 1, new PinData(GetVarName((ushort)(data[3 + i] & 0x7FFF)), PinData.Option[false]));
            }
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            BlockDesc block = base.GetBlockDescOnInstruction(device, vers);

            block.posX = _blockX;
            block.posY = BlockY;
            IncreaseBlockY(outputs.Count, inputs.Count);
            return block;
        }
    }
}

/*
 * SR trigger block with the same five-word layout and pin order as the RS trigger, differing only
 * in its opcode. The listing prints the output and then the inputs from the highest key down.
 * InstructionInitFromBin reads words 1 to 3 back as whole words, with no inversion bit handled.
 */
using System;
using System.Linq;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    internal class SrtInstruction : BlockInstruction
    {
        public SrtInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;
            BlockType = "SRT";
            BlockGroup = "Расширенная логика";
            BlockDescription = "SR триггер";
            BlockPropType = "Fixed";
            BlockName = "SRT";
        }

        public override string GenerateAsm(MemManager mm)
        {
            string cur = "CODE 0x" + _memObject.Addr.ToString("X4") + ": SRT(";

            // выходная переменная
            cur += outputs[1]._name;
            cur += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            // Counting down matches the binary order of input 2 then input 1.
            for (int i = inputs.Count; i > 0; i--)
            {
                cur += ",";
                cur += inputs[i]._name;
                cur += ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }


            cur += ");\n";
            return cur;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] cur = new ushort[_blockSize];
            // 267 is 0x010B: low byte 11, as in the RS trigger, with 1 in the high byte.
            cur[0] = 267; 
            cur[1] = GetAddress(mm, outputs[1]);
            cur[2] = GetAddress(mm, inputs[2]); 
            cur[3] = GetAddress(mm, inputs[1]);
            // Zero padding keeps the block at five words.
            cur[4] = 0;

            return cur;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            // Full address words are passed on, so bit 15 is not masked off.
            outputs.Add(1, new PinData(GetVarName(data[1]), PinData.Option[false]));
            inputs.Add(1, new PinData(GetVarName(data[3]), PinData.Option[false]));
            inputs.Add(2, new PinData(GetVarName(data[2]), PinData.Option[false]));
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

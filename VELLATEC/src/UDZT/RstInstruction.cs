/*
 * RS trigger block of a fixed five words: opcode 11, the output address, input 2, input 1, and a
 * zero padding word. No inversion bits are written or read. The listing prints the output and then
 * the inputs from the highest key down, and InstructionInitFromBin puts the words back under the
 * same keys.
 */
using System;
using System.Linq;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    internal class RstInstruction : BlockInstruction
    {
        public RstInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;
            BlockType = "RST";
            BlockGroup = "Расширенная логика";
            BlockDescription = "RS триггер";
            BlockPropType = "Fixed";
            BlockName = "RST";
        }

        public override string GenerateAsm(MemManager mm)
        {
            string cur = "CODE 0x" + _memObject.Addr.ToString("X4") + ": RST(";

            // выходная переменная
            cur += outputs[1]._name;
            cur += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            // Counting down from inputs.Count matches the binary order of input 2 then input 1,
            // and assumes the keys run from 1 to Count.
            for (int i = inputs.Count; i >0; i--)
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
            // Opcode 11 is 0x000B; the SR trigger uses the same low byte with 1 in the high byte.
            cur[0] = 11; /*2б код команды*/
            cur[1] = GetAddress(mm, outputs[1]); /*2б адрес выходной переменной*/
            
            cur[2] = GetAddress(mm, inputs[2]);
            cur[3] = GetAddress(mm, inputs[1]);
            
            // Pads the block out to its fixed size of five words.
            cur[4] = 0; /*выравнивающий  0*/

            return cur;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            // Full address words go to GetVarName here.
            outputs.Add(1, new PinData(GetVarName(data[1]), PinData.Option[false]));
            // Word 3 is input 1 and word 2 is input 2, the reverse of their position in the word
            // array.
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

/*
 * Decoder block. Its first word packs opcode 32 with a 4-bit "mask" in bits 8–11 and a 4-bit
 * "addr" in bits 12–15. One input address and then one address per output follow.
 * InstructionInitFromBin reverses this to rebuild the user data and pins from words, and
 * GetBlockDescOnInstruction places the block on the editor grid.
 */
using System;
using System.Linq;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    internal class Decod16Instruction : BlockInstruction
    {
        public Decod16Instruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // Size is one header word, one input word and one word per output. RevreshConst
            // repeats this once the outputs are filled.
            _blockSize = outputs.Count + 2;
            BlockType = "D";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Дешифратор";
            BlockPropType = "D";
            BlockName = "Decod";
        }

        public void RevreshConst()
        {
            _blockSize = outputs.Count + 2;
        }

        public void InitBlockSize(ushort data)
        {
            // The word count comes from bits 8–11 of the header. For 0x2520 the count is 5, which
            // gives 8 words: mask+1 outputs plus two words equals mask+3, the same size
            // RevreshConst computes.
            int count = (data >> 8) & 0x0F;
            _blockSize = count + 3;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string cur = "CODE 0x" + _memObject.Addr.ToString("X4") + ": DECOD16(";
            // In the listing, the "addr" setting comes first, then the input, then each output
            // with its address in hex.
            cur += _userData["addr"] + ",";
            cur += inputs[1]._name;
            cur += ":0x" + GetAddress(mm, inputs[1]).ToString("X4");
            foreach (var output in outputs)
            {
                cur += ",";
                cur += output.Value._name;
                cur += ":0x" + GetAddress(mm, output.Value).ToString("X4");
            }

            cur += ");\n";
            return cur;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] cur = new ushort[_blockSize];
            // With mask 3 and addr 2, the header word is 32 + 768 + 8192 = 8992 (0x2320).
            cur[0] = (ushort) (32 + 256 * Convert.ToUInt16(_userData["mask"]) +
                               4096 * Convert.ToUInt16(_userData["addr"])); /*код команды*/
            // Only the input with key 1 is encoded, and no inversion bit is set.
            cur[1] = GetAddress(mm, inputs[1]);
            int count = 2;
            foreach (var output in outputs)
            {
                cur[count] = GetAddress(mm, output.Value);
                count++;
            }

            return cur;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            int count = (data[0] >> 8) & 0x0F;
            int addr = (data[0] >> 12) & 0x0F;
            _userData.Add("mask", count.ToString("D"));
            _userData.Add("addr", addr.ToString("D"));
            // "count" is one more than the mask, so a mask of 3 means four outputs.
            _userData.Add("count", (count + 1).ToString("D"));
            // Bit 15 of the address word is dropped, and every pin is rebuilt with the option for
            // false.
            inputs.Add(1, new PinData(GetVarName((ushort)(data[1] & 0x7FFF)), PinData.Option[false]));
            // The number of outputs comes from the array's length, not from the mask in the
            // header.
            int outputNum = data.Length - 2;
            for (int i = 0; i < outputNum; i++)
            {
                outputs.Add(i + 1, new PinData(GetVarName((ushort)(data[2 + i] & 0x7FFF)), PinData.Option[false]));
            }
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            BlockDesc block = base.GetBlockDescOnInstruction(device, vers);

            block.posX = _blockX;
            block.posY = BlockY;
            // Moves the layout cursor down by an amount based on this block's pin counts, so the
            // next block is placed below it.
            IncreaseBlockY(outputs.Count, inputs.Count);
            return block;
        }
    }
}

/*
 * Turns two comparison blocks and an inverter into two forms: an assembly text line, and a fixed
 * array of 16-bit words that can be read back into a block. GenerateAsm and GenerateBin both get
 * pin addresses from the MemManager, so pins must have addresses before either runs.
 * InstructionInitFromBin goes the other way: it adds pins under keys 1 and 2 and fills _userData
 * from the words, so it expects a block that has no pins yet. GetBlockDescOnInstruction then
 * places the rebuilt block on the scheme and moves a shared vertical layout cursor down.
 */
using System;
using System.Linq;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    class MoreInstruction : BlockInstruction
    {
        public MoreInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // Six words: header, output address, two input addresses, the ustavkaVozvr value and a
            // closing zero word; InstructionInitFromBin reads the same positions back.
            _blockSize = 6;
            BlockType = ">";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Логический элемент [>]";
            BlockPropType = "MoreLes";
            BlockName = "More";
        }


        // CODE 0x0000: MORE16(0,res:0x000e,a:0x000c,b:0x000c,63456,0);

        public override string GenerateAsm(MemManager mm)
        {
            // The prefix holds the block's own code address as four upper-case hex digits, so
            // address 14 gives "CODE 0x000E: ".
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + "MORE16(";
            res += (_userData["shiftR"] + ",");
            res += (outputs[1]._name + (":0x" + GetAddress(mm, outputs[1]).ToString("X4")));
            // Pins are keyed 1..Count, so the loop needs consecutive keys starting at 1, and a gap
            // fails the lookup; a non-direct input gets "!" before its name.
            for (int i = 1; i <= inputs.Count; i++)
            {
                res += ("," + ((inputs[i]._option == "direct") ? "" : "!"));
                res += (inputs[i]._name + (":0x" + GetAddress(mm, inputs[i]).ToString("X4")));
            }

            return res + "," + _userData["ustavkaVozvr"] + ",0);\n";
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            // The low byte is 29 and the high byte is shiftR, so shiftR 3 gives 29 + 768 = 797
            // (0x031D); Convert throws if shiftR is not a number in the ushort range.
            res[0] = (ushort) (29 + Convert.ToUInt16(_userData["shiftR"]) * 256);
            res[1] = GetAddress(mm, outputs[1]);
            res[2] = GetAddress(mm, inputs[1]);
            // Bit 15 of an input word marks inversion, so an input address has to fit in the low
            // 15 bits.
            if (inputs[1]._option != "direct") res[2] |= 0x8000;
            res[3] = GetAddress(mm, inputs[2]);
            if (inputs[2]._option != "direct") res[3] |= 0x8000;
            // ustavkaVozvr has to parse as an unsigned 16-bit number, or Convert throws.
            res[4] = Convert.ToUInt16(_userData["ustavkaVozvr"]);
            res[5] = 0x0000;
            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            outputs.Add(1, new PinData(GetVarName(data[1]), PinData.Option[false]));
            ushort addr = (ushort)(data[2] & 0x7FFF);
            // Shifting the high byte right by 7 tests bit 15, the bit GenerateBin sets with
            // 0x8000.
            bool boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[2]) >> 7 == 1;
            inputs.Add(1, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            addr = (ushort)(data[3] & 0x7FFF);
            boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[3]) >> 7 == 1;
            inputs.Add(2, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            // shiftR comes back from the header's high byte, which undoes the multiply by 256 in
            // GenerateBin.
            int shiftR = Unicon.Common.Connection.Common.HIBYTE(data[0]);
            // The expression equals data[4] / 2^shiftR: with data[4] = 640 and shiftR = 4, 640 *
            // 4096 / 65536 = 40, stored as "40.0" in the current culture's number format;
            // GenerateBin never reads koeff.
            double koe = (data[4]*Math.Pow(2, 16 - shiftR))/65536;
            _userData.Add("ustavkaVozvr", data[4].ToString("D"));
            _userData.Add("koeff", koe.ToString("F1"));
            _userData.Add("shiftR", shiftR.ToString("D"));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            var node = base.GetBlockDescOnInstruction(device, vers, "");
            // The position is read before IncreaseBlockY moves the cursor, so the next block goes
            // below this one.
            node.posX = _blockX;
            node.posY = BlockY;
            IncreaseBlockY(outputs.Count, inputs.Count);
            return node;
        }
    }

    // LESS
    class LessInstruction : BlockInstruction
    {
        public LessInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 6;
            BlockType = "<";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Логический элемент [<]";
            BlockPropType = "MoreLes";
            BlockName = "Less";
        }


        // CODE 0x0000: LESS16(0,res:0x000e,a:0x000c,b:0x000c,63456,0);

        public override string GenerateAsm(MemManager mm)
        {
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + "LESS16(";
            res += (_userData["shiftR"] + ",");
            res += (outputs[1]._name + (":0x" + GetAddress(mm, outputs[1]).ToString("X4")));
            for (int i = 1; i <= inputs.Count; i++)
            {
                res += ("," + ((inputs[i]._option == "direct") ? "" : "!"));
                res += (inputs[i]._name + (":0x" + GetAddress(mm, inputs[i]).ToString("X4")));
            }

            return res + "," + _userData["ustavkaVozvr"] + ",0);\n";
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            // The header has the same layout as MoreInstruction's with 30 in the low byte, so
            // shiftR 3 gives 798 (0x031E).
            res[0] = (ushort)(30 + Convert.ToUInt16(_userData["shiftR"]) * 256);
            res[1] = GetAddress(mm, outputs[1]);
            // Input words start at index 2; the two inputs that InstructionInitFromBin creates
            // fill words 2 and 3, and the writes below then land on words 4 and 5, the same layout
            // as MoreInstruction.
            for (int i = 1; i <= inputs.Count; i++)
            {
                res[1 + i] = GetAddress(mm, inputs[i]);
                if (inputs[i]._option != "direct") res[1 + i] |= 0x8000;
            }
            res[_blockSize - 2] = Convert.ToUInt16(_userData["ustavkaVozvr"]);
            res[_blockSize - 1] = 0x0000;
            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            outputs.Add(1, new PinData(GetVarName(data[1]), PinData.Option[false]));
            ushort addr = (ushort)(data[2] & 0x7FFF);
            bool boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[2]) >> 7 == 1;
            inputs.Add(1, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            addr = (ushort)(data[3] & 0x7FFF);
            boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[3]) >> 7 == 1;
            inputs.Add(2, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            int shiftR = Unicon.Common.Connection.Common.HIBYTE(data[0]);
            double koe = (data[4] * Math.Pow(2, 16 - shiftR)) / 65536;
            _userData.Add("ustavkaVozvr", data[4].ToString("D"));
            _userData.Add("koeff", koe.ToString("F1"));
            _userData.Add("shiftR", shiftR.ToString("D"));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            var node = base.GetBlockDescOnInstruction(device, vers, "");
            node.posX = _blockX;
            node.posY = BlockY;
            IncreaseBlockY(outputs.Count, inputs.Count);
            return node;
        }
        
    }

    // NOT
    class NotInstruction : BlockInstruction
    {
        public NotInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // Three words: header, output address, input address.
            _blockSize = 3;
            BlockType = "~";
            BlockGroup = "Простая логика";
            BlockDescription = "Логический элемент НЕ";
            BlockPropType = "Fixed";
            BlockName = "Not";
        }

        // CODE 0x0000: MOV(t:0x000f,!tres:0x8015);

        public override string GenerateAsm(MemManager mm)
        {
            // The text gives the input first and then the output marked with "!", matching the
            // sample above.
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + "MOV(";
            res += (inputs[1]._name + (":0x" + GetAddress(mm, inputs[1]).ToString("X4")));
            res += (",");
            res += ("!" + outputs[1]._name + (":0x" + GetAddress(mm, outputs[1]).ToString("X4")));
            return (res + ");\n");
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            res[0] = 9;
            res[1] = GetAddress(mm, outputs[1]);
            // The output word always carries bit 15. InstructionInitFromBin depends on this: it
            // masks the bit off and marks the output as inverted.
            res[1] |= 0x8000;
            res[2] = GetAddress(mm, inputs[1]);
            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            // The output address is the word without its inversion bit; the input word is used whole.
            ushort addr = (ushort)(data[1] & 0x7FFF);
            outputs.Add(1, new PinData(GetVarName(addr), PinData.Option[true]));
            inputs.Add(1, new PinData(GetVarName(data[2]), PinData.Option[false]));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            var node = base.GetBlockDescOnInstruction(device, vers, "");
            node.posX = _blockX;
            node.posY = BlockY;
            IncreaseBlockY(outputs.Count, inputs.Count);
            return node;
        }
    }
}

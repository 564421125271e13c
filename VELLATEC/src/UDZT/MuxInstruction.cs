/*
 * Fixed five-word multiplexer block with three inputs and one output, any of which may be
 * inverted. The binary holds opcode 13, the output, and then the inputs in the order 3, 1, 2. Each
 * address has bit 15 set when its option is not "direct". The listing uses the same order and
 * marks each inverted pin with "!", and InstructionInitFromBin reads the same positions back.
 */
using System;
using System.Linq;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    internal class MuxInstruction : BlockInstruction
    {
        public MuxInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;
            BlockType = "MS";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Мультиплексор";
            BlockPropType = "MS";
            BlockName = "Mux";
            
        }

        public override string GenerateAsm(MemManager mm)
        {
            /*при прочтении .asm файла выяснить:
              Input1, Input2, Input3, Output*/
            string cur = "CODE 0x" + _memObject.Addr.ToString("X4") + ": MUX(";

            // Any option other than "direct" counts as inverted.
            if (outputs[1]._option != "direct")
            {
                cur += "!";
            }
            cur += outputs[1]._name;
            cur += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");

            // Maps each position to an input key. The loop is bounded by inputs.Count, so more
            // than three inputs would index past this array, and fewer print only the first keys
            // in 3, 1, 2 order.
            int[] numInputs = new[] {3, 1, 2};
            for (int i = 0; i < inputs.Count; i++)
            {
                cur += ",";
                if (inputs[numInputs[i]]._option != "direct")
                {
                    cur += "!";
                }

                cur += inputs[numInputs[i]]._name;
                cur += ":0x" + GetAddress(mm, inputs[numInputs[i]]).ToString("X4");
            }


            cur += ");\n";
            return cur;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] cur = new ushort[_blockSize];
            cur[0] = (ushort) (13); /* код команды*/
            cur[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
            {
                // Inverting address 0x0012 gives 0x8012.
                cur[1] |= 0x8000;
            }

            // Word 2 is input 3, and words 3 and 4 are inputs 1 and 2, matching the listing order.
            cur[2] = GetAddress(mm, inputs[3]);
            if (inputs[3]._option != "direct")
            {
                cur[2] |= 0x8000;
            }

            cur[3] = GetAddress(mm, inputs[1]);
            if (inputs[1]._option != "direct")
            {
                cur[3] |= 0x8000;
            }

            cur[4] = GetAddress(mm, inputs[2]);
            if (inputs[2]._option != "direct")
            {
                cur[4] |= 0x8000;
            }

            return cur;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            ushort inputIndex = (ushort)(data[1] & 0x7FFF);
            ushort bOut = Unicon.Common.Connection.Common.HIBYTE(data[1]);
            // The high byte shifted right by 7 is bit 15 of the word: 0x8012 gives high byte 0x80,
            // which yields 1 and means inverted.
            bool eOut = (bOut >> 7) == 1;
            outputs.Add(1, new PinData(GetVarName(inputIndex), PinData.Option[eOut]));

            inputIndex = (ushort)(data[2] & 0x7FFF);
            eOut = (Unicon.Common.Connection.Common.HIBYTE(data[2]) >> 7) == 1;
            // Word 2 goes back to key 3, mirroring GenerateBin.
            inputs.Add(3, new PinData(GetVarName(inputIndex), PinData.Option[eOut]));

            inputIndex = (ushort)(data[3] & 0x7FFF);
            eOut = (Unicon.Common.Connection.Common.HIBYTE(data[3]) >> 7) == 1;
            inputs.Add(1, new PinData(GetVarName(inputIndex), PinData.Option[eOut]));

            inputIndex = (ushort)(data[4] & 0x7FFF);
            eOut = (Unicon.Common.Connection.Common.HIBYTE(data[4]) >> 7) == 1;
            inputs.Add(2, new PinData(GetVarName(inputIndex), PinData.Option[eOut]));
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

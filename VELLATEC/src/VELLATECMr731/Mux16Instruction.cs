/*
 * Encodes a Mux16 block as a header with mask and addr fields, then the select input, the output
 * and the remaining inputs. All pins are written as plain addresses, without a bit-15 flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VELLATEC.HelperClasses;
using VELLATEC.MR771;

namespace VELLATEC.VELLATECMr731
{
    class Mux16Instruction : BlockInstruction
    {
        public Mux16Instruction(string sName, SchematicSystem schem) :
            base(sName, schem)
        {
            // Holds one word each for the header and the output and one for every input, so 17
            // inputs give 19 words.
            _blockSize = (inputs.Count)+2;
        }

        public void RevreshConst()
        {
            _blockSize = (inputs.Count) + 2;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            // Header is 0x001F plus mask times 256 plus addr times 4096; mask 0 and addr 2 give
            // 0x201F.
            ushort[] bin = new ushort[this._blockSize];

            //type+mask+addr
            bin[0] = (ushort)(0x001F + 256 * System.Convert.ToUInt16(_userData["mask"]) + 4096 * System.Convert.ToUInt16(_userData["addr"]));

            //find input key
            List<int> li = new List<int>();
            // The key enumerated last, not necessarily the largest, marks the input written to
            // word 1.
            foreach (KeyValuePair<int, PinData> pair in inputs)
                li.Add(pair.Key);

            //address bit
            foreach (KeyValuePair<int, PinData> pair in inputs)
            {
                if (pair.Key == li[li.Count - 1])
                    bin[1] = GetAddress(mm, pair.Value);
            }

            //out
            bin[2] = GetAddress(mm, outputs[1]);

            //in
            int i = 3;
            // The other inputs follow from word 3 in enumeration order, skipping the one already
            // placed at word 1.
            foreach (KeyValuePair<int, PinData> pair in inputs)
            {
                if (pair.Key != li[li.Count - 1])
                {
                    bin[i] = GetAddress(mm, pair.Value);
                    i++;
                }
            }

            return bin;
        }
    }
}

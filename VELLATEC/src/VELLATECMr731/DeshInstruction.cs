/*
 * Encodes a Desh block as one header word, its input address and one address word per output, with
 * bit 15 set on outputs whose option is not "direct".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VELLATEC.HelperClasses;
using VELLATEC.MR771;

namespace VELLATEC.VELLATECMr731
{
    class DeshInstruction : BlockInstruction
    {
        public DeshInstruction(string sName, SchematicSystem schem) :
            base(sName, schem)
        {
            _blockSize = (outputs.Count)+2;
        }

        /// <summary>
        /// Recomputes the size as header, input and one word per output, so 3 outputs give 5 words.
        /// </summary>
        public void RevreshConst()
        {
            _blockSize = (outputs.Count) + 2;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            // Header is 0x0020 plus mask times 256 plus addr times 4096; mask 2 and addr 1 give
            // 0x1220.
            ushort[] bin = new ushort[this._blockSize];

            //type+mask+addr
            bin[0] = (ushort)(0x0020 + 256 * System.Convert.ToUInt16(_userData["mask"]) + 4096 * System.Convert.ToUInt16(_userData["addr"]));

            //in
            bin[1] = GetAddress(mm, inputs[1]);

            //out
            int i = 2;
            foreach (KeyValuePair<int, PinData> pair in outputs)
            {
                bin[i] = GetAddress(mm, pair.Value);
                if(pair.Value._option != "direct")
                    bin[i] |= 0x8000;
                i++;
            }

            return bin;
        }
    }
}

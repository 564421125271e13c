/*
 * Emits a three-input Mux block as one listing line and five binary words: opcode 13, the output,
 * then inputs 3, 1 and 2. Each address gets bit 15 when its pin option is not "direct".
 */
using VELLATEC.HelperClasses;
using VELLATEC.MR771;

namespace VELLATEC.VELLATECMr731
{
    class MuxInstruction : BlockInstruction
    {
        public MuxInstruction(string sName, SchematicSystem schem) :
            base(sName, schem)
        {
            _blockSize = 5;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string str;
            // The listing reads CODE 0x<own address>: Mux(out, inputs...), each pin as name:0xADDR
            // with a leading ! when not direct, for example CODE 0x0040:
            // Mux(Q:0x0010,!A:0x0011,...).
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": Mux(";
            if (outputs[1]._option != "direct")
                str += "!"; 
            str += outputs[1]._name;
            str += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");

            // Expects input keys 1 through inputs.Count; the listing shows them in key order while
            // the binary puts input 3 first.
            for (int i = 1; i <= inputs.Count; i++)
            {
                str += ",";
                if (inputs[i]._option != "direct")
                    str += "!";
                str += inputs[i]._name;
                str += ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }

            str += ");\n";

            return str;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];

            bin[0] = 13;
            
            //out
            bin[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
                bin[1] |= 0x8000;
            //in3
            bin[2] = GetAddress(mm, inputs[3]);
            if (inputs[3]._option != "direct")
                bin[2] |= 0x8000;
            //in1
            bin[3] = GetAddress(mm, inputs[1]);
            if (inputs[1]._option != "direct")
                bin[3] |= 0x8000;
            //in2
            bin[4] = GetAddress(mm, inputs[2]);
            if (inputs[2]._option != "direct")
                bin[4] |= 0x8000;

            return bin;
        }
    }
}

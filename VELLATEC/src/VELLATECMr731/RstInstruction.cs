/*
 * Emits an Rst block as one listing line and five binary words: opcode 11, the output, input 2,
 * input 1 (the load input) and a zero word. Each address word gets bit 15 when its pin option is
 * anything other than "direct".
 */
using VELLATEC.HelperClasses;
using VELLATEC.MR771;

namespace VELLATEC.VELLATECMr731
{
    class RstInstruction : BlockInstruction
    {
        public RstInstruction(string sName, SchematicSystem schem) :
            base(sName, schem)
        {
            _blockSize = 5;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string str;
            // The listing prints the output, then inputs in key order 1 to Count, unlike the
            // binary, which puts input 2 before input 1. Non-direct pins get a leading !.
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": Rst(";
            if (outputs[1]._option != "direct")
                str += "!";
            str += outputs[1]._name;
            str += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");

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

            bin[0] = 11;
            
            //out
            bin[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
                bin[1] |= 0x8000;
            //in
            bin[2] = GetAddress(mm, inputs[2]);
            if (inputs[2]._option != "direct")
                bin[2] |= 0x8000;

            //in load
            bin[3] = GetAddress(mm, inputs[1]);
            if (inputs[1]._option != "direct")
                bin[3] |= 0x8000;

            // The fifth word is always written as zero.
            bin[4] = 0;

            return bin;
        }
    }
}

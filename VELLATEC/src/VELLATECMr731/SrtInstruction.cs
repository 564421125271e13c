/*
 * Emits an Srt block with the same word layout as Rst: opcode, output, input 2, load input 1 and a
 * zero word. Each address is flagged with bit 15 when its pin option is not "direct".
 */
using VELLATEC.HelperClasses;
using VELLATEC.MR771;

namespace VELLATEC.VELLATECMr731
{
    class SrtInstruction : BlockInstruction
    {
        public SrtInstruction(string sName, SchematicSystem schem) :
            base(sName, schem)
        {
            _blockSize = 5;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string str;
            // The listing line is CODE 0x<own address>: Srt(out, in1, in2...), with ! before each
            // non-direct pin, and inputs appear in key order rather than binary order.
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": Srt(";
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

            // 267 is 0x010B: the low byte is 11, the same as Rst, with 1 in the high byte.
            bin[0] = 267;
            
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

            // The fifth word is written as zero.
            bin[4] = 0;
            
            return bin;
        }
    }
}

/*
 * Emits a timer block as a listing line with input, output, type and time. The binary form is six
 * words: the type-tagged opcode, the output, the input, the time scaled by 100 and two zero words.
 */
using System;

using VELLATEC.HelperClasses;
using VELLATEC.MR771;

namespace VELLATEC.VELLATECMr731
{
    class TimerInstruction : BlockInstruction
    {
        public TimerInstruction(string sName, SchematicSystem schem) :
            base(sName, schem)
        {
            _blockSize = 6;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string str;
            // The listing marks no pins with ! and prints type and time as their stored text,
            // while the binary sets bit 15 on non-direct pins.
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": Timer(";
            str += inputs[1]._name;
            str += ":0x" + GetAddress(mm, inputs[1]).ToString("X4");
            str += ",";
            str += outputs[1]._name;
            str += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");

            //timer type
            str += ",Type:" + _userData["timerType"];

            //timer time
            str += ",Time:" + _userData["time"];

            str += ");\n";

            return str;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            // Word 0 is 12 plus timerType times 256, so type 2 gives 0x020C. Word 3 is the time
            // times 100, rounded, so "1.5" gives 150; string values are parsed with the current
            // culture, and the result must fit in 16 bits.
            ushort[] bin = new ushort[this._blockSize];

            
            //type
            bin[0] = (ushort)(12 + System.Convert.ToUInt16(_userData["timerType"]) * 256);
            
            //out
            bin[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
                bin[1] |= 0x8000;
            //in
            bin[2] = GetAddress(mm, inputs[1]);
            if (inputs[1]._option != "direct")
                bin[2] |= 0x8000;

            //time
            bin[3] = (ushort)System.Math.Round((float)System.Convert.ToDouble(_userData["time"]) * 100f);

            // Words 4 and 5 are always written as zero.
            bin[4] = 0;
            bin[5] = 0;

            return bin;
        }
    }
}

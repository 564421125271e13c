/*
 * Timer block of six words. The first word holds opcode 0x0C in its low byte and the "timerType"
 * setting in its high byte. It is followed by the output and input addresses, each with bit 15 set
 * when inverted, the duration in 10 ms steps, and two zero words. The listing prints the time with
 * a dot, and GetBlockDescOnInstruction labels the block with the timer type's name and its time.
 */
using System;
using System.Linq;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.ResourceLibs.PropForms;

namespace VELLATEC.UDZT
{
    internal class TimerInstruction : BlockInstruction
    {
        public TimerInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 6;
            BlockType = "T";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Таймер";
            BlockPropType = "TimeInverseInOut";
            BlockName = "Timer";
        }

        public override string GenerateAsm(MemManager mm)
        {
            /*при прочтении .asm файла выяснить:
          номер таймера, выходная переменная, входная переменная, длительность на выходе*/
            string cur = "CODE 0x" + _memObject.Addr.ToString("X4") + ": TIMER(";
            if (outputs[1]._option != "direct")
            {
                cur += "!";
            }
            cur += outputs[1]._name;
            cur += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");
            cur += ",";
            if (inputs[1]._option != "direct")
            {
                cur += "!";
            }
            cur += inputs[1]._name;
            cur += ":0x" + GetAddress(mm, inputs[1]).ToString("X4");
            // Commas are replaced by dots, so the listing uses a dot whatever decimal separator
            // the culture writes.
            cur += ",Time:" + _userData["time"].Replace(",", ".");
            cur += ",Type:" + _userData["timerType"];
            cur += ");\n";
            return cur;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] cur = new ushort[_blockSize];

            cur[0] = (ushort) (0xC) ; /*2б код команды*/
            // Multiplying by 256 puts the type in the high byte: type 2 gives 0x020C.
            cur[0] += (ushort) (Convert.ToUInt16(_userData["timerType"]) * 256);

            cur[1] = GetAddress(mm, outputs[1]); /*2б адрес выходной переменной*/
            if (outputs[1]._option != "direct")
            {
                cur[1] |= 0x8000;
            }

            cur[2] = GetAddress(mm, inputs[1]); /*2б адрес входной переменной*/
            if (inputs[1]._option != "direct")
            {
                cur[2] |= 0x8000;
            }

            cur[3] = (ushort) Math.Round(Convert.ToDouble(_userData["time"])*100); /* 2б длительность, шаг 10 мс*/
            cur[4] = 0; /*выравнивающий  0*/
            cur[5] = 0;

            return cur;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            // The high byte of the first word is the timer type, so it can be at most 255.
            ushort value = Unicon.Common.Connection.Common.HIBYTE(data[0]);
            _userData.Add("timerType", value.ToString("D"));

            // The address word without its inversion bit (bit 15) picks the variable.
            ushort inputIndex = (ushort)(data[1] & 0x7FFF);
            bool eOut = (Unicon.Common.Connection.Common.HIBYTE(data[1]) >> 7) == 1;
            outputs.Add(1, new PinData(GetVarName(inputIndex), PinData.Option[eOut]));
            inputIndex = (ushort)(data[2] & 0x7FFF);
            bool eIn = (Unicon.Common.Connection.Common.HIBYTE(data[2]) >> 7) == 1;
            inputs.Add(1, new PinData(GetVarName(inputIndex), PinData.Option[eIn]));
            // A stored 150 becomes 1.5 and is formatted with the current culture, so it can come
            // out with a comma; the listing replaces that comma.
            string time = (data[3] / 100.0).ToString();
            _userData.Add("time", time);
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            BlockDesc block = base.GetBlockDescOnInstruction(device, vers);

            block.posX = _blockX;
            block.posY = BlockY;
            IncreaseBlockY(outputs.Count, inputs.Count);
            // The type read back from the binary is used as an index into the list of timer names.
            int value = int.Parse(_userData["timerType"]);
            // The label reads like "[name;1.5 c]", with the time exactly as stored in the user
            // data.
            block.name = string.Format("[{0};{1} c]", TimerProps.InitList()[value],
                _userData["time"]);

            return block;
        }
    }
}

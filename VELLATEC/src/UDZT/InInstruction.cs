/*
 * Input block that loads one device input into a variable. It generates a three-word block (kind
 * word from baseNum, input type, output variable address) and the matching assembly text. It can
 * rebuild itself from those words. On read-back it places itself in the input column and takes its
 * display name from the editor's input lists, indexed by input type.
 */
using System;
using System.Windows.Forms;
using SchemeEditorSystem;
using SchemeEditorSystem.descriptors;
using VELLATEC.HelperClasses;

namespace VELLATEC.UDZT
{
    class InInstruction : BlockInstruction
    {
        public InInstruction(string sName, SchematicSystem schem)
            : base(sName, schem)
        {
            _blockSize = 3;
            BlockType = "in";
            BlockGroup = "Разъёмы";
            BlockDescription = "Вход";
            BlockPropType = "InOutElements";
            BlockName = "Input";
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asm = string.Format("LDIN{0}", _userData["baseNum"]);
            asm = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + asm + "(";
            // Output pins are read by keys 1 up to the pin count, so they must be numbered from 1
            // without gaps.
            for (int i = 1; i <= outputs.Count; i++)
            {
                asm += _userData["inOutType"];
                asm += ("," + outputs[i]._name + ":0x" + GetAddress(mm, outputs[i]).ToString("X4"));
            }
            asm += ");\n";
            return asm;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[_blockSize];
            int numBase = Convert.ToInt32(_userData["baseNum"]);
            // baseNum 0 to 2 maps to kind words 2 to 4, so 1 gives 3; any other value is written
            // as 33.
            if(numBase >=0 && numBase <= 2)
                bin[0] = (UInt16)(numBase + 2);
            else
                bin[0] = 33;
            bin[1] = Convert.ToUInt16(_userData["inOutType"]);

            // Only output pin 1 is encoded.
            bin[2] = GetAddress(mm, outputs[1]);
            return bin;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            // Reverses GenerateBin: kinds 2 to 4 give baseNum 0 to 2, and anything else is stored
            // as 3.
            if(data[0] >=2 && data[0] <=4)
                _userData.Add("baseNum", (data[0]-2).ToString());
            else
                _userData.Add("baseNum", 3.ToString());

            _userData.Add("inOutName", GetVarName(data[2]));
            _userData.Add("inOutType", data[1].ToString());
            // The variable address becomes the single output pin, named through the shared map so
            // that blocks using the same address share one variable.
            outputs.Add(1, new PinData(GetVarName(data[2]), "direct"));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            BlockDesc result = base.GetBlockDescOnInstruction(device, vers);
            // The block takes the current input cursor, which is then advanced for the next input.
            result.posX = _inputX;
            result.posY = BlockInstruction.InputY;
            BlockInstruction.IncreaseInputY();
            int num = int.Parse(_userData["baseNum"]);
            int type = int.Parse(_userData["inOutType"]);
            // From version 2.1, base 0 is named from InitDictionary; otherwise InitInList for that
            // base is used.
            if(vers >=2.1 && num == 0)
                result.name = SchemeEditorSystem.ResourceLibs.PropForms.InOutProps.InitDictionary(device, deviceConfig, vers)[type];
            else
                result.name = SchemeEditorSystem.ResourceLibs.PropForms.InOutProps.InitInList(device, num, vers, deviceConfig)[type];
            return result;
        }
    }
}

using System;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    // AND
    class AndInstruction : SimpleLogicInstruction
    {
        public AndInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "AND";
            _binCode = 6;
            BlockType = "&";
            BlockGroup = "Простая логика";
            BlockDescription = "Логический элемент И";
            BlockPropType = "MultInp2Out";
            BlockName = "And";
        }
    }

    // OR
    class OrInstruction : SimpleLogicInstruction
    {
        public OrInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "OR";
            _binCode = 7;
            BlockType = "|";
            BlockGroup = "Простая логика";
            BlockDescription = "Логический элемент ИЛИ";
            BlockPropType = "MultInp2Out";
            BlockName = "Or";
        }
    }

    // XOR
    class XorInstruction : SimpleLogicInstruction
    {
        public XorInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "XOR";
            _binCode = 8;
            BlockType = "^";
            BlockGroup = "Простая логика";
            BlockDescription = "Логический элемент Исключающее ИЛИ";
            BlockPropType = "MultInp2Out";
            BlockName = "Xor";
        }
    }

    // MAX
    class MaxInstruction : SimpleLogicInstruction
    {
        public MaxInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "MAX16";
            _binCode = 27;
            BlockType = "max";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Логический элемент [max]";
            BlockPropType = "MultInp2Out";
            BlockName = "Max16";
        }
    }

    // MIN
    class MinInstruction : SimpleLogicInstruction
    {
        public MinInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "MIN16";
            _binCode = 28;
            BlockType = "min";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Логический элемент [min]";
            BlockPropType = "MultInp2Out";
            BlockName = "Min16";
        }
    }

    // PLUS
    class PlusInstruction : SimpleLogicInstruction
    {
        public PlusInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "ADD16";
            _binCode = 23;
            BlockType = "+";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Логический элемент [+]";
            BlockPropType = "MultInp2Out";
            BlockName = "Plus16";
        }
    }

    // MINUS
    class MinusInstruction : SimpleLogicInstruction
    {
        public MinusInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "SUB16";
            _binCode = 24;
            BlockType = "-";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Логический элемент [-]";
            BlockPropType = "MultInp2Out";
            BlockName = "Minus16";
        }
    }

    /// <summary>
    /// 16-bit input block: three words, opcode 19, 20 or 21 for base 0, 1 or 2, then the input type
    /// (base 2: the constant itself) and the address of the variable on output pin 1.
    /// </summary>
    class In16Instruction : BlockInstruction
    {
        public In16Instruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
            BlockType = "in16";
            BlockGroup = "Разъёмы";
            BlockDescription = "Вход 16-разрядный";
            BlockPropType = "InOut16Elements";
            BlockName = "Input16";
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asm = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + string.Format("LDIN{0}16(", _userData["baseNum"]);
            for (int i = 1; i <= outputs.Count; i++)
            {
                asm += (_userData["baseNum"] == "2") ? _userData["const"] : _userData["inOutType"];
                asm += ("," + outputs[i]._name + ":0x" + GetAddress(mm, outputs[i]).ToString("X4"));
            }
            asm += ");\n";
            return asm;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[_blockSize];
            int numBase = Convert.ToInt32(_userData["baseNum"]);
            bin[0] = (ushort)(19 + numBase);
            bin[1] = Convert.ToUInt16(numBase == 2 ? _userData["const"] : _userData["inOutType"]);
            bin[2] = GetAddress(mm, outputs[1]);
            return bin;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            int numBase = data[0] - 19;
            _userData.Add("baseNum", numBase.ToString());
            _userData.Add(numBase == 2 ? "const" : "inOutType", data[1].ToString());
            _userData.Add("inOutName", GetVarName(data[2]));
            outputs.Add(1, new PinData(GetVarName(data[2]), PinData.Option[false]));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            BlockDesc result = base.GetBlockDescOnInstruction(device, vers);
            result.posX = _inputX;
            result.posY = InputY;
            IncreaseInputY();
            result.name = _userData.ContainsKey("const")
                ? _userData["const"]
                : SchemeEditorSystem.ResourceLibs.PropForms.InOut16Props.InitInList()[int.Parse(_userData["inOutType"])];
            return result;
        }
    }
}

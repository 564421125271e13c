/*
 * Handles blocks that each send one input value out of the scheme: a bit output, a 16-bit output,
 * and entries in two journals. Each GenerateBin writes a header constant, the number held in
 * _userData["inOutType"], and the address of the first input; InstructionInitFromBin reads the
 * same words back into one input pin and _userData. GetBlockDescOnInstruction puts these blocks in
 * a separate output column and moves OutputY down. It names the node by using inOutType as an
 * index into a list from the property forms, so that value must be a valid index for the list in
 * use.
 */
using System;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    class OutInstruction : BlockInstruction
    {
        public OutInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // Three words: header, inOutType, then the input address; the journal blocks below
            // swap the last two and add a fourth word.
            _blockSize = 3;
            BlockType = "out";
            BlockGroup = "Разъёмы";
            BlockDescription = "Выход";
            BlockPropType = "InOutElements";
            BlockName = "Output";
        }

        public override string GenerateAsm(MemManager mm)
        {
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + "SVOUT(";
            // With one input the type appears once, so type 3 and pin x at 0x0010 give
            // "SVOUT(3,x:0x0010);"; any further input would put the type again with no comma
            // before it.
            for (int i = 1; i <= inputs.Count; i++)
            {
                res += _userData["inOutType"];
                res += ("," + inputs[i]._name + (":0x" + GetAddress(mm, inputs[i]).ToString("X4")));
            }

            return (res + ");\n");
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            res[0] = 5;
            // Convert throws if inOutType is not an unsigned 16-bit number.
            res[1] = Convert.ToUInt16(_userData["inOutType"]);
            // Only inputs[1] is encoded; further inputs would show in the text but not in the
            // words.
            res[2] = GetAddress(mm, inputs[1]);
            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            // inOutName holds the variable name found at the input address; nothing in this class
            // reads it back.
            _userData.Add("inOutName", GetVarName((data[2])));
            _userData.Add("inOutType", data[1].ToString());
            // The option is the literal "direct", the value GenerateAsm and the other blocks
            // compare against for a pin that is not inverted.
            inputs.Add(1, new PinData(GetVarName((data[2])), "direct"));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            // Unlike the other blocks here, this one passes the caller's deviceConfig on to the
            // base.
            var node = base.GetBlockDescOnInstruction(device, vers, deviceConfig);
            // OutputY is read before IncreaseOutputY, so each output block gets its own row.
            node.posX = _outputX;
            node.posY = OutputY;
            IncreaseOutputY();

            int val = int.Parse(_userData["inOutType"]);
            // The list depends on device and version; int.Parse throws on a non-number, and an
            // index outside the list throws too.
            node.name = SchemeEditorSystem.ResourceLibs.PropForms.InOutProps.InitOutList(device, vers)[val];
            return node;
        }
    }

    class Out16Instruction : BlockInstruction
    {
        public Out16Instruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
            BlockType = "out16";
            BlockGroup = "Разъёмы";
            BlockDescription = "Выход 16-разрядный";
            BlockPropType = "InOut16Elements";
            BlockName = "Output16";
        }

        public override string GenerateAsm(MemManager mm)
        {
            // The text puts name:address first and the type second, the reverse of SVOUT, so pin y
            // at 0x0020 with type 2 gives "SVOUT16(y:0x0020,2);".
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + "SVOUT16(";
            for (int i = 1; i <= inputs.Count; i++)
            {
                res += (inputs[i]._name + (":0x" + GetAddress(mm, inputs[i]).ToString("X4")));
                res += ("," + _userData["inOutType"]);
            }

            return (res + ");\n");
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            // Same word layout as OutInstruction; only the header constant differs.
            res[0] = 22;
            res[1] = Convert.ToUInt16(_userData["inOutType"]);
            res[2] = GetAddress(mm, inputs[1]);
            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            inputs.Add(1, new PinData(GetVarName((data[2])), PinData.Option[false]));
            // The stored name gets "16 " in front, so variable y becomes "16 y".
            _userData.Add("inOutName", "16 " + GetVarName((data[2])));
            _userData.Add("inOutType", data[1].ToString("D"));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            var node = base.GetBlockDescOnInstruction(device, vers, "");
            node.posX = _outputX;
            node.posY = OutputY;
            IncreaseOutputY();

            int val = int.Parse(_userData["inOutType"]);
            // This list is built without device or version, unlike the one OutInstruction uses.
            node.name = SchemeEditorSystem.ResourceLibs.PropForms.InOut16Props.InitOutList()[val];
            return node;
        }
    }

    class SysJournalInstruction : BlockInstruction
    {
        public SysJournalInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            // Four words: header, input address, inOutType, then the fixed word 0x8000.
            _blockSize = 4;
            BlockType = "journal";
            BlockGroup = "Разъёмы";
            BlockDescription = "Запись в системный журнал";
            BlockPropType = "InOutElements";
            BlockName = "SysJournal";
        }

        public override string GenerateAsm(MemManager mm)
        {
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + "SYSJOURNAL(";
            for (int i = 1; i <= inputs.Count; i++)
            {
                res += (inputs[i]._name + (":0x" + GetAddress(mm, inputs[i]).ToString("X4")));
                res += ("," + _userData["inOutType"]);
            }

            return (res + ");\n");
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            res[0] = 16;
            // The address comes before the type here, the reverse of the output blocks, and
            // InstructionInitFromBin reads them in the same order.
            res[1] = GetAddress(mm, inputs[1]);
            res[2] = Convert.ToUInt16(_userData["inOutType"]);
            // This fixed last word is written on every encode, and InstructionInitFromBin ignores
            // it.
            res[3] = 0x8000;
            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            inputs.Add(1, new PinData(GetVarName((data[1])), PinData.Option[false]));
            _userData.Add("inOutType", data[2].ToString());
            _userData.Add("inOutName", GetVarName((data[1])));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            var node = base.GetBlockDescOnInstruction(device, vers, "");
            node.posX = _outputX;
            node.posY = OutputY;
            IncreaseOutputY();

            int val = int.Parse(_userData["inOutType"]);
            // The list comes from fixed arguments, not from the device and version passed in.
            node.name = SchemeEditorSystem.ResourceLibs.PropForms.InOutProps.InitJournalList("ЖС", 100)[val];
            return node;
        }
    }

    class AlmJournalInstruction : BlockInstruction
    {
        public AlmJournalInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 4;
            BlockType = "journalA";
            BlockGroup = "Разъёмы";
            BlockDescription = "Запись в журнал аварий";
            BlockPropType = "InOutElements";
            BlockName = "AlmJournal";
        }

        public override string GenerateAsm(MemManager mm)
        {
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + "ALMJOURNAL(";
            for (int i = 1; i <= inputs.Count; i++)
            {
                res += (inputs[i]._name + (":0x" + GetAddress(mm, inputs[i]).ToString("X4")));
                res += ("," + _userData["inOutType"]);
            }

            return (res + ");\n");
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            // Same four-word layout as SysJournalInstruction; only the header constant differs.
            res[0] = 17;
            res[1] = GetAddress(mm, inputs[1]);
            res[2] = Convert.ToUInt16(_userData["inOutType"]);
            res[3] = 0x8000;
            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            inputs.Add(1, new PinData(GetVarName((data[1])), PinData.Option[false]));
            _userData.Add("inOutType", data[2].ToString());
            _userData.Add("inOutName", GetVarName((data[1])));
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            var node = base.GetBlockDescOnInstruction(device, vers, "");
            node.posX = _outputX;
            node.posY = OutputY;
            IncreaseOutputY();

            int val = int.Parse(_userData["inOutType"]);
            // Built like the system journal list but with its own prefix, so inOutType indexes a
            // different set of names.
            node.name = SchemeEditorSystem.ResourceLibs.PropForms.InOutProps.InitJournalList("ЖА", 100)[val];
            return node;
        }
    }
}

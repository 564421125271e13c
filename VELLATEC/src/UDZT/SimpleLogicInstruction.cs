/*
 * Encodes logic blocks whose length follows their pin count: a header word, an output word, then
 * one word per input. Subclasses set a mnemonic and a header constant in their constructors, and
 * GenerateAsm and GenerateBin build the text and the words from them, marking non-direct pins with
 * "!" or with bit 15. _blockSize starts at zero. It is set either by InstructionInit from the pins
 * read out of XML or by InitBlockSize, and one of the two must run before GenerateBin sizes its
 * array. The multiply and divide blocks use this layout but write their own header and decode
 * exactly two inputs.
 */
using System;
using System.Linq;
using System.Xml;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.UDZT
{
    class SimpleLogicInstruction : BlockInstruction
    {
        /// <summary>
        /// The mnemonic for the text line; it is empty here and set by each subclass.
        /// </summary>
        protected string _asmCode = "";
        /// <summary>
        /// The low byte of the header word; it is zero here and set by each subclass.
        /// </summary>
        protected ushort _binCode = 0;
        public SimpleLogicInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 0;
        }

        public override void InstructionInit(XmlNode blockNode)
        {
            base.InstructionInit(blockNode);
            // Header, output, then the inputs, so three inputs give 5 words.
            _blockSize = inputs.Count + 2;
        }

        /// <summary>
        /// Used on the binary path, where no XML supplies the inputs; InstructionInitFromBin does
        /// not set the size itself.
        /// </summary>
        public void InitBlockSize(byte pinCount)
        {
            _blockSize = pinCount + 2;
        }

        public override string GenerateAsm(MemManager mm)
        {
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + _asmCode + "(";
            res += (outputs[1]._name + (":0x" + GetAddress(mm, outputs[1]).ToString("X4")));
            for (int i = 1; i <= inputs.Count; i++)
            {
                res += ("," + ((inputs[i]._option == "direct") ? "" : "!"));
                res += (inputs[i]._name + (":0x" + GetAddress(mm, inputs[i]).ToString("X4")));
            }

            return (res + ");\n");
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            // The high byte carries the input count, which InstructionInitFromBin reads back as
            // icount; for example, a constant of 4 with 3 inputs gives 4 + 768 = 772 (0x0304).
            res[0] = (ushort)(_binCode + inputs.Count * 256);
            res[1] = GetAddress(mm, outputs[1]);
            // The output can be inverted here as well, unlike in the comparison blocks.
            if (outputs[1]._option != "direct") res[1] |= 0x8000;
            for (int i = 1; i <= inputs.Count; i++)
            {
                res[1 + i] = GetAddress(mm, inputs[i]);
                if (inputs[i]._option != "direct") res[1 + i] |= 0x8000;
            }

            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            int icount = Unicon.Common.Connection.Common.HIBYTE(data[0]);
            // The address is the word without its inversion bit (bit 15).
            ushort addr = (ushort)(data[1] & 0x7FFF);
            bool boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[1]) >> 7 == 1;
            outputs.Add(1, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            // The icount words after the output are inputs, so data must hold at least icount + 2
            // words.
            for (int i = 0; i < icount; i++)
            {
                addr = (ushort)(data[2 + i] & 0x7FFF);
                boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[2 + i]) >> 7 == 1;
                inputs.Add(1 + i, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            }
        }

        public override BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            var node = base.GetBlockDescOnInstruction(device, vers, "");
            node.posX = _blockX;
            node.posY = BlockY;
            IncreaseBlockY(outputs.Count, inputs.Count);
            return node;
        }
    }

    // MUL
    class MulInstruction : SimpleLogicInstruction
    {
        public MulInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "MUL16";
            _binCode = 25;
            BlockType = "MUL";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Логический элемент [*]";
            BlockPropType = "MulDiv";
            BlockName = "Mul16";
        }

        public override string GenerateAsm(MemManager mm)
        {
            // The input count and shiftR are written straight after the parenthesis, ahead of the
            // output pin.
            String res = "CODE 0x" + _memObject.Addr.ToString("X4") + ": " + _asmCode + "(" + inputs.Count.ToString() +
                         _userData["shiftR"] + ",";
            res += (outputs[1]._name + (":0x" + GetAddress(mm, outputs[1]).ToString("X4")));
            for (int i = 1; i <= inputs.Count; i++)
            {
                res += ("," + ((inputs[i]._option == "direct") ? "" : "!"));
                res += (inputs[i]._name + (":0x" + GetAddress(mm, inputs[i]).ToString("X4")));
            }

            return (res + ");\n");
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            // The high byte holds shiftR here, where the base class puts the input count.
            res[0] = (ushort)(_binCode + Convert.ToUInt16(_userData["shiftR"]) * 256);
            // No bit 15 is set on the output, so it always decodes as not inverted.
            res[1] = GetAddress(mm, outputs[1]);
            for (int i = 1; i <= inputs.Count; i++)
            {
                res[1 + i] = GetAddress(mm, inputs[i]);
                if (inputs[i]._option != "direct") res[1 + i] |= 0x8000;
            }

            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            // Read back from the header's high byte, where GenerateBin puts it.
            byte shiftR = Unicon.Common.Connection.Common.HIBYTE(data[0]);
            _userData.Add("shiftR", shiftR.ToString());
            // The full output word is used as the address; inputs drop their inversion bit.
            outputs.Add(1, new PinData(GetVarName(data[1]), PinData.Option[false]));
            ushort addr = (ushort)(data[2] & 0x7FFF);
            bool boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[2]) >> 7 == 1;
            inputs.Add(1, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            addr = (ushort)(data[3] & 0x7FFF);
            boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[3]) >> 7 == 1;
            inputs.Add(2, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
        }
    }

    // DIV
    class DivInstruction : SimpleLogicInstruction
    {
        public DivInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "DIV16";
            _binCode = 26;
            BlockType = "DIV";
            BlockGroup = "Расширенная логика";
            BlockDescription = "Логический элемент [//]";
            BlockPropType = "Fixed";
            BlockName = "Div16";
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] res = new ushort[_blockSize];
            // The header has nothing in its high byte, and the size still comes from
            // InstructionInit or InitBlockSize, so two inputs give 4 words.
            res[0] = (ushort)_binCode;
            res[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct") res[1] |= 0x8000;
            for (int i = 1; i <= inputs.Count; i++)
            {
                res[1 + i] = GetAddress(mm, inputs[i]);
                if (inputs[i]._option != "direct") res[1 + i] |= 0x8000;
            }

            return res;
        }

        public override void InstructionInitFromBin(ushort[] data)
        {
            // Decodes exactly two inputs whatever the header holds, since GenerateBin stores no
            // count.
            ushort addr = (ushort)(data[1] & 0x7FFF);
            bool boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[1]) >> 7 == 1;
            outputs.Add(1, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            addr = (ushort)(data[2] & 0x7FFF);
            boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[2]) >> 7 == 1;
            inputs.Add(1, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
            addr = (ushort)(data[3] & 0x7FFF);
            boolIsInverse = Unicon.Common.Connection.Common.HIBYTE(data[3]) >> 7 == 1;
            inputs.Add(2, new PinData(GetVarName(addr), PinData.Option[boolIsInverse]));
        }
    }
}

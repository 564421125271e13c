/*
 * Turns each schematic element into a block of 16-bit words plus a matching listing line.
 * VarInstruction reserves one DATA word per variable. The block classes read pins and properties
 * from their XML node, reserve a fixed count of CODE words in Locate, and at emit time resolve
 * each pin name to a variable address through GetAddress. The calls must run in order:
 * InstructionInit, then Locate for the whole tree, then GenerateAsm or GenerateBin. Emission needs
 * every variable of the segment already allocated, and UpdateValue needs the memory values read
 * back. An inverted operand shows as "!" in the listing and as bit 15 in the binary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using VELLATEC.HelperClasses;

namespace VELLATEC.VELLATECMr600
{
    /// <summary>
    /// Pin name and option; any option other than "direct" marks the pin as inverted.
    /// </summary>
    class PinData
    {
        /// <summary>
        /// The second argument is stored as Option; the emitters only compare it against "direct".
        /// </summary>
        public PinData(string name,string dir)
        {
            Name = name;
            Option = dir;
        }
        public string Name
        {
            get;
            set;
        }

        public string Option
        {
            get;
            set;
        }
    }

    class VarInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;

        public VarInstruction(string sName,SchematicSystem schem)
            : base(sName)
        {
            _schematicBSBGL = schem;
        }

        /// <summary>
        /// The variable name is the first XML attribute and is also used to look up its memory
        /// object.
        /// </summary>
        public void InstructionInit(XmlNode varNode)
        {
            name = varNode.Attributes[0].Value;
        }

        public override void Locate(ref MemManager mm)
        {
            // One data word per variable, named segment_variable so blocks can find it through
            // GetAddress.
            _memObject = mm.Allocate(MEMTYPE.DATA, 1, _segmentName+"_"+name);
        }
        /// <summary>
        /// Needs Locate to have run first, since the address comes from the allocated memory
        /// object.
        /// </summary>
        public override string GenerateAsm(MemManager mm)
        {
            return "DATA 0x" + this._memObject.Addr.ToString("X4") + "  Variable - " + name + ";\n";
        }

        /// <summary>
        /// Pushes the value read back from the device into the schematic display.
        /// </summary>
        public override void UpdateValue()
        {
            // Uses the variable's own name, without the segment prefix, to address it in the
            // schematic.
            _schematicBSBGL.SetVarableValue(name, _memObject.Value);
        }
    }

    /// <summary>
    /// Base for diagram blocks: pins keyed by pin number, user properties by name, and a fixed code
    /// size.
    /// </summary>
    class BlockInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;

        /// <summary>
        /// Word count handed to the allocator in Locate. Every GenerateBin override allocates an
        /// array of exactly this length, so the two must agree with the buffer the parent
        /// concatenates.
        /// </summary>
        protected int _blockSize;

        /// <summary>
        /// Keyed by pin number. The emitting loops index from 1 through Count, so the numbers are
        /// expected to run from 1 without gaps; otherwise the lookup throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<int, PinData> inputs = new Dictionary<int, PinData>();

        protected Dictionary<int, PinData> outputs = new Dictionary<int, PinData>();

        /// <summary>
        /// Property name to raw string. Subclasses read keys such as inOutType, timerType and time
        /// when they emit, and a missing key throws KeyNotFoundException there rather than at load
        /// time.
        /// </summary>
        protected Dictionary<string, string> _userData = new Dictionary<string, string>();

        public BlockInstruction(string sName,SchematicSystem schem) :
            base(sName)
        {
            _blockSize = 0;
            _schematicBSBGL = schem;
 
        }

        public override void Locate(ref MemManager mm)
        {
            // Reserves _blockSize code words; subclasses that size from pins must set it before
            // this runs.
            _memObject = mm.Allocate(MEMTYPE.CODE, this._blockSize, _segmentName + "_" + name);
        }

        /// <summary>
        /// Reads the PinData/Pin children into the pin maps and the UserData/Prop children into
        /// _userData. Several PinData or UserData groups are merged into the same collections.
        /// </summary>
        public virtual void InstructionInit(XmlNode blockNode)
        {
            XmlNodeList pinDataNodeList = blockNode.SelectNodes("PinData");

            foreach (XmlNode pinDataNode in pinDataNodeList)
            {
                XmlNodeList pinNodeList = pinDataNode.SelectNodes("Pin");
                foreach (XmlNode pinNode in pinNodeList)
                {
                    // Attribute order is fixed: name, number, side, option. "left" means an input;
                    // any other side is an output.
                    if (pinNode.Attributes[2].Value == "left")
                    {
                        // Duplicate pin numbers on the same side make Dictionary.Add throw.
                        inputs.Add(Convert.ToInt32(pinNode.Attributes[1].Value), new PinData(pinNode.Attributes[0].Value,pinNode.Attributes[3].Value));
                    }
                    else
                    {
                        outputs.Add(Convert.ToInt32(pinNode.Attributes[1].Value), new PinData(pinNode.Attributes[0].Value, pinNode.Attributes[3].Value));
                    } 
                }
            }

            XmlNodeList userDataNodeList = blockNode.SelectNodes("UserData");

            foreach (XmlNode uData in userDataNodeList)
            {
                XmlNodeList dataNodeList = uData.SelectNodes("Prop");
                foreach (XmlNode dataNode in dataNodeList)
                {
                    // Prop attributes are taken by position as name then value; a repeated
                    // property name makes Add throw.
                    _userData.Add(dataNode.Attributes[0].Value, dataNode.Attributes[1].Value);
                }
            }
        }

        /// <summary>
        /// Only valid during emission, once every variable of this segment has been located and
        /// registered under its prefixed name.
        /// </summary>
        protected ushort GetAddress(MemManager mm, PinData pinData)
        {
            // Pins resolve to variables of the same segment using the segment_name key.
            MemObject mo = mm.FindObject(_segmentName + "_" + pinData.Name);

            // An unconnected or unknown pin gets 0xFFFF.
            return (ushort)(mo == null ? (ushort)0xFFFF : mo.Addr);
        }

        /// <summary>
        /// Reads the size of the allocated object rather than _blockSize, so it can only be called
        /// after Locate.
        /// </summary>
        public override int GetBinSize()
        {
            return _memObject.Size;
        }

    }

    /// <summary>
    /// Three words: an opcode, the input type and the address of the variable wired to output pin
    /// 1.
    /// </summary>
    class InInstruction : BlockInstruction
    {
        public InInstruction(string sName,SchematicSystem schem) :
            base(sName,schem)
        {
            _blockSize = 3;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string str;
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": LDIN(";
            // The listing walks every output and repeats the type after each one, while the binary
            // encodes only output 1.
            for (int i = 1; i <= outputs.Count; i++)
            {
                 str += (outputs[i].Name ) + ":0x" + GetAddress(mm, outputs[i]).ToString("X4");
                 str += "," + (_userData["inOutType"]);
            }

            str += ");\n";

            return str;
        }

        /// <summary>
        /// The type string must parse as an unsigned 16-bit number, or Convert throws.
        /// </summary>
        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];

            // Types below 80 use opcode 2 with the type as is; 80 and above use opcode 3 with 80
            // subtracted, so 85 becomes 5.
            if (System.Convert.ToUInt16(_userData["inOutType"]) < 80)
            {
                bin[0] = 0x0002;
                bin[1] = System.Convert.ToUInt16(_userData["inOutType"]);
            }
            else
            {
                bin[0] = 0x0003;
                bin[1] = (ushort)(System.Convert.ToUInt16(_userData["inOutType"])-80);
            }

            // The value read by the instruction is stored into the variable connected to output
            // pin 1.
            bin[2] = GetAddress(mm, outputs[1]);

            return bin;
        }
    }

    /// <summary>
    /// Three words: opcode 4, the type unchanged (no 80 offset as in the input block) and the
    /// source address from input pin 1.
    /// </summary>
    class OutInstruction : BlockInstruction
    {
        public OutInstruction(string sName,SchematicSystem schem) :
            base(sName,schem)
        {
            _blockSize = 3;
        }

        /// <summary>
        /// Mirrors the input block's listing, walking inputs instead of outputs.
        /// </summary>
        public override string GenerateAsm(MemManager mm)
        {
           string str;
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": SVOUT(";
            for (int i = 1; i <= inputs.Count; i++)
            {
                str += (inputs[i].Name)+ ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
                str += "," + (_userData["inOutType"]);
            }

            str += ");\n";

            return str;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];

            bin[0] = 0x0004;
            bin[1] = System.Convert.ToUInt16(_userData["inOutType"]);

            bin[2] = GetAddress(mm, inputs[1]);
            
            return bin;
        }
    }

    /// <summary>
    /// Four words. Unlike the output block, the source address comes before the type.
    /// </summary>
    class JournalInstruction : BlockInstruction
    {
        public JournalInstruction(string sName,SchematicSystem schem) :
            base(sName,schem)
        {
            _blockSize = 4;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string str;
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": SYSJOURNAL(";
            for (int i = 1; i <= inputs.Count; i++)
            {
                str +=(inputs[i].Name) + ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
                str += "," + (_userData["inOutType"]);
            }

            str += ");\n";

            return str;
        }

        /// <summary>
        /// Word 0 is opcode 0x0F, word 1 the address of input pin 1 and word 2 the numeric type.
        /// </summary>
        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];

            bin[0] = 0x0F;
                
            bin[1] = GetAddress(mm, inputs[1]);

            bin[2] = System.Convert.ToUInt16(_userData["inOutType"]);

            // Fixed fourth word of the journal block.
            bin[3] = 0x80;
            
            return bin;
        }
    }

    /// <summary>
    /// N-input gate: header word, output word and one word per input.
    /// </summary>
    class SimpleLogicInstruction : BlockInstruction
    {
        /// <summary>
        /// Subclass constructors fill these in, giving the listing mnemonic and the opcode low
        /// byte.
        /// </summary>
        protected string _asmCode = "";
        protected ushort _binCode = 0;

        public SimpleLogicInstruction(string sName,SchematicSystem schem) :
            base(sName, schem)
        {
            _blockSize = 0;

        }

        public override void InstructionInit(XmlNode blockNode)
        {
            base.InstructionInit(blockNode);
            // Size is set after pins load, so it is ready before Locate; 3 inputs give 5 words.
            _blockSize = (inputs.Count) + 2;
        }

        /// <summary>
        /// The listing prints the input count, then the inputs and finally the outputs, each with
        /// "!" when its option is not "direct".
        /// </summary>
        public override string GenerateAsm(MemManager mm)
        {
            string str;

            str = "CODE 0x" + this._memObject.Addr.ToString("X4") +": " +
                 this._asmCode +"(" + (inputs.Count).ToString();
            
            for (int i = 1; i <= inputs.Count; i++)
            {
                str +=",";
                if (inputs[i].Option != "direct")
                    str += "!";
                str += (inputs[i].Name) + ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }
            for (int i = 1; i <= outputs.Count; i++)
            {
                str +=",";
                if (outputs[i].Option != "direct")
                    str += "!";
                str += (outputs[i].Name) + ":0x" + GetAddress(mm, outputs[i]).ToString("X4");
            }

            str += ");\n";

            return str;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];
            // Low byte is the gate opcode, high byte the input count; an And with 3 inputs gives
            // 0x0305.
            bin[0] = (ushort)(this._binCode + (this.inputs.Count * 256));

            // The binary puts the output word first and the inputs after it, the reverse of the
            // listing order.
            bin[1] = GetAddress(mm, outputs[1]);
            // Bit 15 flags an inverted operand; addresses must therefore stay below 0x8000.
            if (outputs[1].Option != "direct")
                bin[1] |= 0x8000;

            // Input i lands at word 1 + i, so three inputs fill words 2 to 4 and exactly use the
            // five words sized in InstructionInit.
            for (int i = 1; i <= inputs.Count; i++)
            {
                bin[1 + i] = GetAddress(mm, inputs[i]);
                if (inputs[i].Option != "direct")
                    bin[1 + i] |= 0x8000;

            }

            return bin;
        }
    }

    /// <summary>
    /// The three gate classes differ only in mnemonic and opcode low byte: 5 for And, 6 for Or, 7
    /// for Xor.
    /// </summary>
    class AndInstruction : SimpleLogicInstruction
    {
        public AndInstruction(string sName ,SchematicSystem schem):
            base(sName,schem)
        {
            _asmCode = "And";
            _binCode = 0x0005;
        }
    }

    class OrInstruction : SimpleLogicInstruction
    {
        public OrInstruction(string sName,SchematicSystem schem)
            :
            base(sName,schem)
        {
            _asmCode = "Or";
            _binCode = 0x0006;
        }
    }

    class XorInstruction : SimpleLogicInstruction
    {
        public XorInstruction(string sName,SchematicSystem schem)
            :
            base(sName,schem)
        {
            _asmCode = "Xor";
            _binCode = 0x0007;
        }
    }

    /// <summary>
    /// Three words: opcode 8, the output address with bit 15 forced on, then the input address. Pin
    /// options are not consulted.
    /// </summary>
    class NotInstruction : BlockInstruction
    {

        public NotInstruction(string sName,SchematicSystem schem)
            :
            base(sName, schem)
        {
            _blockSize = 3;
        }

        /// <summary>
        /// The listing names the input first and the output second, while the binary stores the
        /// output before the input.
        /// </summary>
        public override string GenerateAsm(MemManager mm)
        {
            string str;
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": Mov(";
            str +=inputs[1].Name;
            str += ":0x" + GetAddress(mm, inputs[1]).ToString("X4");
 
            str += ",";
            // The output of a Not is always inverted; the listing shows it unconditionally to
            // match bit 15 in the binary.
            str += "!";//complement by default
            str += outputs[1].Name;
            str += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");

            str += ");\n";

            return str;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];

            bin[0] = 0x0008; 
                
            bin[1] = GetAddress(mm, outputs[1]);
            // The inversion flag is set regardless of the pin option; that is what makes this a
            // Not.
            bin[1] |= 0x8000;
            
            bin[2] = GetAddress(mm, inputs[1]);

            return bin;
        }
    }

    /// <summary>
    /// Six words: type and opcode, the output address, the input address, the scaled time and two
    /// zero words.
    /// </summary>
    class TimerInstruction : BlockInstruction
    {
        public TimerInstruction(string sName,SchematicSystem schem) :
            base(sName,schem)
        {
            _blockSize = 6;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string str;
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": Timer(";
            str += inputs[1].Name;
            str += ":0x" + GetAddress(mm, inputs[1]).ToString("X4");
            str += ",";
            str += outputs[1].Name;
            str += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");

            //timer type
            str += ",Type:" + _userData["timerType"];

            //timer time
            str += ",Time:" + _userData["time"];

            str += ");\n";

            return str;
        }

        /// <summary>
        /// The timer type goes in the high byte of word 0, so type 2 gives 0x020B. The time
        /// property is multiplied by 100 and rounded, so "1.5" becomes 150.
        /// </summary>
        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];

            
            //type
            bin[0] = (ushort)(0x000B + System.Convert.ToUInt16(_userData["timerType"]) * 256);
            
            //out
            bin[1] = GetAddress(mm, outputs[1]);
            if (outputs[1].Option != "direct")
                bin[1] |= 0x8000;
            //in
            bin[2] = GetAddress(mm, inputs[1]);
            if (inputs[1].Option != "direct")
                bin[2] |= 0x8000;

            //time
            bin[3] = (ushort)System.Math.Round((float)System.Convert.ToDouble(_userData["time"]) * 100f);

            bin[4] = 0;
            bin[5] = 0;

            return bin;
        }
    }

    /// <summary>
    /// Five words. Input pin 2 is encoded in word 2 and input pin 1 in word 3, while the listing
    /// prints the inputs in pin order. The block therefore expects input pins numbered 1 and 2.
    /// </summary>
    class RstInstruction : BlockInstruction
    {
        public RstInstruction(string sName,SchematicSystem schem) :
            base(sName,schem)
        {
            _blockSize = 5;
        }

        /// <summary>
        /// The output is printed first, with its own inversion mark, followed by every input.
        /// </summary>
        public override string GenerateAsm(MemManager mm)
        {
            string str;
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": Rst(";
            if (outputs[1].Option != "direct")
                str += "!";
            str += (outputs[1].Name);
            str += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");

            for (int i = 1; i <= inputs.Count; i++)
            {
                str += ",";
                if (inputs[i].Option != "direct")
                    str += "!";
                str += (inputs[i].Name);

                str += ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }

            str += ");\n";

            return str;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];

            // Reset-priority opcode 0x0A; the set-priority block adds 0x100.
            bin[0] = 0x000A;
            
            //out
            bin[1] = GetAddress(mm, outputs[1]);
            if (outputs[1].Option != "direct")
                bin[1] |= 0x8000;
            //in
            bin[2] = GetAddress(mm, inputs[2]);
            if (inputs[2].Option != "direct")
                bin[2] |= 0x8000;

            //in load
            bin[3] = GetAddress(mm, inputs[1]);
            if (inputs[1].Option != "direct")
                bin[3] |= 0x8000;

            bin[4] = 0;

            return bin;
        }
    }

    /// <summary>
    /// The same five-word layout and pin mapping as the reset block, so any change to one layout
    /// should be made in both.
    /// </summary>
    class SrtInstruction : BlockInstruction
    {
        public SrtInstruction(string sName,SchematicSystem schem) :
            base(sName,schem)
        {
            _blockSize = 5;
        }

        public override string GenerateAsm(MemManager mm)
        {
            string str;
            str = "CODE 0x" + this._memObject.Addr.ToString("X4") + ": Srt(";
            if (outputs[1].Option != "direct")
                str += "!";
            str += (outputs[1].Name);
            str += ":0x" + GetAddress(mm, outputs[1]).ToString("X4");

            for (int i = 1; i <= inputs.Count; i++)
            {
                str +=",";
                if (inputs[i].Option != "direct")
                    str += "!";
                str += (inputs[i].Name);
                str += ":0x" + GetAddress(mm, inputs[i]).ToString("X4");
            }

            str += ");\n";

            return str;
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[this._blockSize];

            // The same low byte as reset, with high byte 1 selecting set priority.
            bin[0] = 0x010A;
            //out
            bin[1] = GetAddress(mm, outputs[1]);
            if (outputs[1].Option != "direct")
                bin[1] |= 0x8000;
            //in
            bin[2] = GetAddress(mm, inputs[2]);
            if (inputs[2].Option != "direct")
                bin[2] |= 0x8000;

            //in load
            bin[3] = GetAddress(mm, inputs[1]);
            if (inputs[1].Option != "direct")
                bin[3] |= 0x8000;

            // The last word is written as zero, matching the reset block.
            bin[4] = 0;
            
            return bin;
        }
    }
}

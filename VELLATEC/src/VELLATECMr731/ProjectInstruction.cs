using System.Xml;
using VELLATEC.HelperClasses;
using VELLATEC.MR771;

namespace VELLATEC.VELLATECMr731
{
    /// <summary>
    /// Root of an MR731 program. MR731 uses the instruction set of the MR771 family, so the tree
    /// nodes, variables, exit and the gates whose words match are MR771's; only the blocks with
    /// their own files here (timer, latches, multiplexers, decoder) and the header differ.
    /// </summary>
    internal class ProjectInstruction : InstructionsBase
    {
        private int _segment;

        public ProjectInstruction(string sName) : base(sName)
        {
            _segment = 0;
        }

        public override void Clear()
        {
            _segment = 0;
            base.Clear();
        }

        public void AddInstruction(string sourceName, SchematicSystem schem)
        {
            SourceInstruction source = new SourceInstruction(sourceName + _segment, schem);
            source.InstructionInit(sourceName + _segment);
            _subInstructions.Add(source);
            _segment++;
        }

        /// <summary>
        /// Header first, exit last, around every source added before the call.
        /// </summary>
        public void AddHeaderAndExitInstruction(double version)
        {
            _subInstructions.Insert(0, new HeaderInstruction(_segmentName, version));
            _subInstructions.Add(new ExitInstruction(_segmentName));
        }
    }

    /// <summary>
    /// One MR731 sheet: its variables first, then its blocks in document order; unknown types are
    /// skipped.
    /// </summary>
    internal class SourceInstruction : InstructionsBase
    {
        private readonly SchematicSystem _schematicBSBGL;

        public SourceInstruction(string sName, SchematicSystem schem) : base(sName)
        {
            _schematicBSBGL = schem;
        }

        public override void InstructionInit(string nm)
        {
            base.InstructionInit(nm);
            XmlDocument doc = new XmlDocument();
            var stringWriter = new System.IO.StringWriter();
            var xmlTextWriter = new XmlTextWriter(stringWriter);
            _schematicBSBGL.GetCompileData(xmlTextWriter);
            xmlTextWriter.Flush();
            xmlTextWriter.Close();
            doc.LoadXml(stringWriter.ToString());
            XmlNode root = doc.DocumentElement;
            foreach (XmlNode list in root.SelectNodes("VariableList"))
            {
                foreach (XmlNode vNode in list.SelectNodes("variable"))
                {
                    VarInstruction variable = new VarInstruction(_segmentName, _schematicBSBGL);
                    variable.InstructionInit(vNode);
                    _subInstructions.Add(variable);
                }
            }
            foreach (XmlNode list in root.SelectNodes("BlockList"))
            {
                foreach (XmlNode vNode in list.SelectNodes("block"))
                {
                    BlockInstruction block = CreateBlock(vNode.Attributes[0].Value);
                    if (block == null) continue;
                    block.InstructionInit(vNode);
                    if (block is Mux16Instruction mux16) mux16.RevreshConst();
                    if (block is DeshInstruction desh) desh.RevreshConst();
                    _subInstructions.Add(block);
                }
            }
        }

        private BlockInstruction CreateBlock(string type)
        {
            switch (type)
            {
                case "&": return new AndInstruction(_segmentName, _schematicBSBGL);
                case "|": return new OrInstruction(_segmentName, _schematicBSBGL);
                case "^": return new XorInstruction(_segmentName, _schematicBSBGL);
                case "~": return new NotInstruction(_segmentName, _schematicBSBGL);
                case "in": return new InInstruction(_segmentName, _schematicBSBGL);
                case "out": return new OutInstruction(_segmentName, _schematicBSBGL);
                case "journal": return new JournalInstruction(_segmentName, _schematicBSBGL);
                case "journalA": return new AvaryJournalInstruction(_segmentName, _schematicBSBGL);
                case "T": return new TimerInstruction(_segmentName, _schematicBSBGL);
                case "RST": return new RstInstruction(_segmentName, _schematicBSBGL);
                case "SRT": return new SrtInstruction(_segmentName, _schematicBSBGL);
                case "MS": return new MuxInstruction(_segmentName, _schematicBSBGL);
                case "MS16": return new Mux16Instruction(_segmentName, _schematicBSBGL);
                case "D": return new DeshInstruction(_segmentName, _schematicBSBGL);
                default: return null;
            }
        }
    }
}

/*
 * Builds one segment's instructions from a schematic. The schematic writes its compile data as XML
 * into a string, which is parsed again. Every variable element under VariableList becomes a
 * VarInstruction, and every block element under BlockList becomes the instruction class chosen by
 * the block's first attribute. Variables are added before blocks, so Locate and GenerateBin visit
 * them in that order. All children share this segment's name and the same schematic, and
 * UpdateValue hands the current memory values back to the schematic through each child.
 */
using System.Xml;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    internal class SourceInstruction : InstructionsBase
    {
        private SchematicSystem _schematicBSBGL;

        /// <summary>
        /// sName is the segment name that every child built below is given.
        /// </summary>
        public SourceInstruction(string sName, SchematicSystem schem) : base(sName)
        {
            _schematicBSBGL = schem;
        }

        public override void InstructionInit(string nm)
        {
            // Sets name first, before the child instructions are built.
            base.InstructionInit(nm);
            XmlDocument doc = new XmlDocument();
            // The XML goes into a StringWriter. The writer is flushed and closed before ToString,
            // so all buffered output is in the string when LoadXml reads it.
            var memoryStream = new System.IO.StringWriter();
            var xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream);
            _schematicBSBGL.GetCompileData(xmlTextWriter);
            xmlTextWriter.Flush();
            xmlTextWriter.Close();
            memoryStream.Flush();
            doc.LoadXml(memoryStream.ToString());
            XmlNode root = doc.DocumentElement;
            // SelectNodes with a bare name matches only direct children of the root element. Lists
            // nested deeper are not seen, and several lists with the same name are each processed
            // in document order.
            XmlNodeList variableList = root.SelectNodes("VariableList");
            XmlNodeList blockList = root.SelectNodes("BlockList");
            foreach (XmlNode list in variableList)
            {
                // Each "variable" child becomes its own VarInstruction.
                XmlNodeList toList = list.SelectNodes("variable");
                foreach (XmlNode vNode in toList)
                {
                    VarInstruction variable = new VarInstruction(_segmentName, _schematicBSBGL);
                    variable.InstructionInit(vNode);
                    _subInstructions.Add(variable);
                }
            }

            foreach (XmlNode list in blockList)
            {
                XmlNodeList toList = list.SelectNodes("block");
                foreach (XmlNode vNode in toList)
                {
                    // The block type is the value of the block's first attribute. A value that
                    // matches no case is skipped with no instruction and no error.
                    switch (vNode.Attributes[0].Value)
                    {
                        // Each case builds the matching class with this segment's name and the
                        // shared schematic, lets it read its own settings from the XML node, and
                        // then appends it. The list therefore follows the order of the blocks in
                        // the document.
                        case "&":
                        {
                            AndInstruction and = new AndInstruction(_segmentName, _schematicBSBGL);
                            and.InstructionInit(vNode);
                            _subInstructions.Add(and);
                            break;
                        }
                        case "|":
                        {
                            OrInstruction or = new OrInstruction(_segmentName, _schematicBSBGL);
                            or.InstructionInit(vNode);
                            _subInstructions.Add(or);
                            break;
                        }
                        case "^":
                        {
                            XorInstruction or = new XorInstruction(_segmentName, _schematicBSBGL);
                            or.InstructionInit(vNode);
                            _subInstructions.Add(or);
                            break;
                        }
                        case "in":
                        {
                            InInstruction or = new InInstruction(_segmentName, _schematicBSBGL);
                            or.InstructionInit(vNode);
                            _subInstructions.Add(or);
                            break;
                        }
                        case "out":
                        {
                            OutInstruction lout = new OutInstruction(_segmentName, _schematicBSBGL);
                            lout.InstructionInit(vNode);
                            _subInstructions.Add(lout);
                            break;
                        }
                        // "in16" and "out16" map to classes separate from "in" and "out".
                        case "in16":
                        {
                            In16Instruction or = new In16Instruction(_segmentName, _schematicBSBGL);
                            or.InstructionInit(vNode);
                            _subInstructions.Add(or);
                            break;
                        }
                        case "out16":
                        {
                            Out16Instruction lout = new Out16Instruction(_segmentName, _schematicBSBGL);
                            lout.InstructionInit(vNode);
                            _subInstructions.Add(lout);
                            break;
                        }
                        case "journal":
                        {
                            JournalInstruction or = new JournalInstruction(_segmentName, _schematicBSBGL);
                            or.InstructionInit(vNode);
                            _subInstructions.Add(or);
                            break;
                        }
                        // "journalA" has its own class, distinct from "journal".
                        case "journalA":
                        {
                            AvaryJournalInstruction or = new AvaryJournalInstruction(_segmentName, _schematicBSBGL);
                            or.InstructionInit(vNode);
                            _subInstructions.Add(or);
                            break;
                        }
                        case "~":
                        {
                            NotInstruction not = new NotInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "T":
                        {
                            TimerInstruction not = new TimerInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "RST":
                        {
                            RstInstruction not = new RstInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "SRT":
                        {
                            SrtInstruction not = new SrtInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "MS":
                        {
                            MuxInstruction not = new MuxInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "max":
                        {
                            MaxInstruction not = new MaxInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "min":
                        {
                            MinInstruction not = new MinInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "+":
                        {
                            PlusInstruction not = new PlusInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "-":
                        {
                            MinusInstruction not = new MinusInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "MUL":
                        {
                            MulInstruction not = new MulInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "DIV":
                        {
                            DivInstruction not = new DivInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case ">":
                        {
                            MoreInstruction not = new MoreInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        case "<":
                        {
                            LessInstruction not = new LessInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            _subInstructions.Add(not);
                            break;
                        }
                        // MS16 and D are the only types that call RevreshConst, and here it runs
                        // after the node has been read.
                        case "MS16":
                        {
                            Mux16Instruction not = new Mux16Instruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            not.RevreshConst();
                            _subInstructions.Add(not);
                            break;
                        }
                        case "D":
                        {
                            DeshInstruction not = new DeshInstruction(_segmentName, _schematicBSBGL);
                            not.InstructionInit(vNode);
                            not.RevreshConst();
                            _subInstructions.Add(not);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the children in build order, the same as the base class.
        /// </summary>
        public override void UpdateValue()
        {
            foreach (InstructionsBase sub in _subInstructions)
            {
                sub.UpdateValue();
            }
        }
    }
}

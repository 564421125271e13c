/*
 * Turns one schematic into a list of child instructions. InstructionInit asks the schematic to
 * write its compile data as XML and parses it. It adds one VarInstruction per variable, then one
 * block instruction per recognised block, all sharing this segment name so that block pins find
 * the variables' memory objects. Variables come first in the child list and take data memory;
 * blocks follow in document order and are the only children that contribute code words.
 */
using VELLATEC.HelperClasses;
using System.Xml;
using System.IO;

namespace VELLATEC.СompilationScheme.Instructions
{
    class SourceInstruction: InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;

        //................................................
        public SourceInstruction(string sName, SchematicSystem schem) : base(sName)
        {
            _schematicBSBGL = schem;
        }
        //................................................
        public override void InstructionInit(string nm)
        {
            // Sets the name that the base Locate uses for this node's zero-size code object.
            base.InstructionInit(nm);

            XmlDocument xinst = new XmlDocument();
            StringWriter sw = new StringWriter();
                
            XmlTextWriter wr = new XmlTextWriter(sw);
            _schematicBSBGL.GetCompileData(wr);

            // The writer is flushed and closed before the string is read, so all buffered XML
            // reaches the StringWriter.
            wr.Flush();
            wr.Close();
            sw.Flush();

            xinst.LoadXml(sw.ToString());
            XmlNode xnode = xinst.DocumentElement;
            // Every VariableList and BlockList element directly under the root is processed,
            // variables first.
            var ListVariables = xnode.SelectNodes("VariableList");
            var ListBlocks = xnode.SelectNodes("BlockList");
            foreach (XmlNode list in ListVariables)
            {
                var vars = list.SelectNodes("variable");
                foreach (XmlNode vn in vars)
                {
                    // Each variable gets this segment name, so a variable x in segment Main0
                    // becomes the memory object Main0_x.
                    VarInstruction varInstruction = new VarInstruction(_segmentName, _schematicBSBGL);
                    varInstruction.InstructionInit(vn);
                    subInstructions.Add(varInstruction);
                }
            }

            //
            // Инициализация блоков логики
            //
            foreach (XmlNode list in ListBlocks)
            {
                var vars = list.SelectNodes("block");
                foreach (XmlNode vn in vars)
                {
                    // The block kind is the first attribute's value; a kind not listed here is
                    // skipped without error and emits no code.
                    switch (vn.Attributes[0].Value)
                    {
                        case "&":
                            AndInstruction andInstruction = new AndInstruction(_segmentName, _schematicBSBGL);
                            andInstruction.InstructionInit(vn);
                            subInstructions.Add(andInstruction);
                            break;

                        case "|":
                            OrInstruction orInstruction = new OrInstruction(_segmentName, _schematicBSBGL);
                            orInstruction.InstructionInit(vn);
                            subInstructions.Add(orInstruction);
                            break;

                        case "^":
                            XorInstruction xorInstruction = new XorInstruction(_segmentName, _schematicBSBGL);
                            xorInstruction.InstructionInit(vn);
                            subInstructions.Add(xorInstruction);
                            break;

                        // This tree builds InInstruction, while SourceInstructionV2 builds
                        // InInstructionV2 for the same kind.
                        case "in":
                            InInstruction inInstruction = new InInstruction(_segmentName, _schematicBSBGL);
                            inInstruction.InstructionInit(vn);
                            subInstructions.Add(inInstruction);
                            break;

                        case "out":
                            OutInstruction outInstruction = new OutInstruction(_segmentName, _schematicBSBGL);
                            outInstruction.InstructionInit(vn);
                            subInstructions.Add(outInstruction);
                            break;

                        case "journal":
                            JournalInstruction jourInstruction = new JournalInstruction(_segmentName, _schematicBSBGL);
                            jourInstruction.InstructionInit(vn);
                            subInstructions.Add(jourInstruction);
                            break;

                        case "~":
                            NotInstruction notInstruction = new NotInstruction(_segmentName, _schematicBSBGL);
                            notInstruction.InstructionInit(vn);
                            subInstructions.Add(notInstruction);
                            break;

                        case "T":
                            TimerInstruction timerInstruction = new TimerInstruction(_segmentName, _schematicBSBGL);
                            timerInstruction.InstructionInit(vn);
                            subInstructions.Add(timerInstruction);
                            break;

                        case "RST":
                            RstInstruction rstInstruction = new RstInstruction(_segmentName, _schematicBSBGL);
                            rstInstruction.InstructionInit(vn);
                            subInstructions.Add(rstInstruction);
                            break;

                        case "SRT":
                            SrtInstruction srtInstruction = new SrtInstruction(_segmentName, _schematicBSBGL);
                            srtInstruction.InstructionInit(vn);
                            subInstructions.Add(srtInstruction);
                            break;

                        case "MS":
                            MuxInstruction msInstruction = new MuxInstruction(_segmentName, _schematicBSBGL);
                            msInstruction.InstructionInit(vn);
                            subInstructions.Add(msInstruction);
                            break;

                    }

                }
            }

        }
        //................................................
        public override void UpdateValue()
        {
            // Pushes device values back into each variable; blocks use the base version, which
            // walks their empty child list.
            foreach (var inst in subInstructions)
                inst.UpdateValue();
        }
    }
}

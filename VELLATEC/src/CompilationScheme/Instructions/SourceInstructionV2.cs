/*
 * Parses a schematic into child instructions exactly as SourceInstruction does, except that "in"
 * blocks become InInstructionV2, whose code word comes from the baseNum property. It is the source
 * type used by the second project tree.
 */
using System.Xml;
using System.IO;

namespace VELLATEC.СompilationScheme.Instructions
{
    class SourceInstructionV2: SourceInstruction
    {
       
        //................................................
        public SourceInstructionV2(string sName, SchematicSystem schem) : base(sName, schem)
        {
        }
       
        //................................................
        public override void InstructionInit(string nm)
        {
            
            // Sets name directly rather than calling base.InstructionInit, which would run
            // SourceInstruction's parse and add every variable and block a second time.
            name = nm;
       
            XmlDocument xinst = new XmlDocument();
            StringWriter sw = new StringWriter();

            XmlTextWriter wr = new XmlTextWriter(sw);
            _schematicBSBGL.GetCompileData(wr);

            wr.Flush();
            // Closing the writer before reading the string ensures all buffered XML has reached
            // the StringWriter.
            wr.Close();
            sw.Flush();
           
            xinst.LoadXml(sw.ToString());
            XmlNode xnode = xinst.DocumentElement;
            var ListVariables = xnode.SelectNodes("VariableList");
            var ListBlocks = xnode.SelectNodes("BlockList");
            // Variables are added first; they produce no code words, so the binary starts with the
            // first block.
            foreach (XmlNode list in ListVariables)
            {
                var vars = list.SelectNodes("variable");
                foreach (XmlNode vn in vars)
                {
                    // Sharing this segment name lets a pin named x in segment Main0 resolve to the
                    // data object Main0_x.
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
                    // The first attribute selects the kind; an unlisted kind is silently skipped
                    // and adds no code.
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

                        // This is the only branch that differs from SourceInstruction.
                        case "in":
                            InInstructionV2 inInstruction = new InInstructionV2(_segmentName, _schematicBSBGL);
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
        
    }
}

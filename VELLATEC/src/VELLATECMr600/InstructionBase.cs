/*
 * Builds a tree of instructions from schematic documents and turns it into code-memory
 * allocations, an assembly-style listing and a 16-bit binary image. A project node holds one
 * source node per added schematic. Each source node writes its schematic out as XML and creates
 * one child per variable and per recognized block. Locate fills the MemManager that GenerateAsm
 * and GenerateBin later receive. Every walk visits children in list order, so allocation order,
 * listing order and binary layout all follow the order in which children were added.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using System.IO;

using VELLATEC.HelperClasses;


namespace VELLATEC.VELLATECMr600
{
    /// <summary>
    /// Composite node whose base behaviour only recurses into subInstructions, so a node without
    /// children reports size 0 and emits an empty binary.
    /// </summary>
    class InstructionsBase
    {
        /// <summary>
        /// Display and allocation name, set by InstructionInit rather than the constructor, so it
        /// is null until InstructionInit runs.
        /// </summary>
        protected string name;
        /// <summary>
        /// Segment label printed in the listing header; SourceInstruction also passes its own value
        /// on to every child it creates.
        /// </summary>
        protected string _segmentName;
        /// <summary>
        /// Set by Locate from this node's allocation and null until Locate has run.
        /// </summary>
        protected MemObject _memObject;


        /// <summary>
        /// Children in insertion order; Locate, UpdateValue, size, listing and binary generation
        /// all follow this order.
        /// </summary>
        protected List<InstructionsBase> subInstructions = new List<InstructionsBase>();

        public InstructionsBase(string sName)
        {
            _segmentName = sName;
        }

        public virtual void Clear()
        {
            subInstructions.Clear();
        }

        public virtual void Locate(ref MemManager mm)
        {
            // Requests a CODE entry under this node's name, with a size argument of 0, before the
            // children allocate, so a parent's entry is always requested ahead of its
            // descendants'.
            _memObject = mm.Allocate(MEMTYPE.CODE, 0, name);  

            foreach (InstructionsBase node in subInstructions)
            {
                node.Locate(ref mm);
            }
        }
        public virtual void UpdateValue()
        {
            foreach (InstructionsBase node in subInstructions)
            {
                node.UpdateValue();
            }
        }

        public virtual void InstructionInit(string nm)
        {
            name = nm;
        }

        public virtual int GetBinSize()
        {
            // Sums the children's sizes recursively; children of 5 and 6 words give 11.
            int res = 0;
            foreach (InstructionsBase node in subInstructions)
            {
                res += node.GetBinSize();
            }
            
            return res;
        }

        public virtual string GenerateAsm(MemManager mm)
        {
            string str;

            // Header and footer are ';' comment lines, and memory usage is printed as four hex
            // digits, so 300 words appear as 0x012C.
            str = ";----- " + name + " -----;\n";
            str += "; SEGMENT :" + _segmentName + "\n";
            str += "; Memory Usage    : 0x" + GetBinSize().ToString("X4") + "\n";

            
            foreach (InstructionsBase node in subInstructions)
            {
                str += node.GenerateAsm(mm);
            }

            str += ";----- END OF " + name + " -----;\n";

            return str;
        }

        public virtual ushort[] GenerateBin(MemManager mm)
        {
            int k = 0;
            int buff_lenth = 0;

            //calc buffer size
            foreach (InstructionsBase node in subInstructions)
            {
                buff_lenth+=node.GetBinSize();
            }

            // The buffer is sized from the children's GetBinSize values, so a child's GenerateBin
            // returning more words than its GetBinSize makes CopyTo throw, while one returning
            // fewer leaves zero words at the end.
            ushort[] res = new ushort[buff_lenth];

            foreach (InstructionsBase node in subInstructions)
            {
                ushort[] buff = node.GenerateBin(mm);
                
                // k advances by each copied length, so children land back to back: with children
                // of 5 and 6 words, the second starts at offset 5.
                buff.CopyTo(res, k);
                k = k+buff.Length;
            }

            return res;
        }
    }

    class ProjectInstruction:InstructionsBase
    {
        /// <summary>
        /// Next numeric suffix for source names; it starts at 0 and Clear resets it, so names start
        /// again from 0.
        /// </summary>
        int _segmentConuter;

        public ProjectInstruction(string sName)
            : base(sName)
        {
            _segmentConuter = 0;
        }

        public override void Clear()
        {
            base.Clear();
            _segmentConuter = 0;
        }

        public void AddInstruction(string sourceName,SchematicSystem schem)
        {
            // The same numbered string serves as segment name and instruction name, so adding
            // "main" twice yields "main0" then "main1". InstructionInit runs here, so the
            // schematic is parsed at the moment it is added.
            SourceInstruction s = new SourceInstruction(sourceName + this._segmentConuter.ToString(), schem);
            s.InstructionInit(sourceName + this._segmentConuter.ToString());
            subInstructions.Add(s);
            _segmentConuter++;
        }
    }

    class SourceInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;

        public SourceInstruction(string sName,SchematicSystem schem)
            : base(sName)
        {
            _schematicBSBGL = schem;
        }

        public override void InstructionInit(string nm)
        {
            base.InstructionInit(nm);
            // GetCompileData writes into an XmlTextWriter over a StringWriter, and the writer is
            // flushed and closed before the text is read so the whole document is in the string
            // when LoadXml parses it.
            XmlDocument doc = new XmlDocument();

            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);

            _schematicBSBGL.GetCompileData(xw);
            
            xw.Flush();
            xw.Close();

            sw.Flush();
            doc.LoadXml(sw.ToString());

            XmlNode rootNode = doc.DocumentElement;
            
            // Only root children named VariableList and BlockList are read, and every variable
            // child is added before any block child, whatever their order in the XML.
            XmlNodeList varlistNodeList = rootNode.SelectNodes("VariableList");
            XmlNodeList blcklistNodeList = rootNode.SelectNodes("BlockList");

            foreach (XmlNode varListNode in varlistNodeList)
            {
                XmlNodeList varNodeList = varListNode.SelectNodes("variable");
                foreach (XmlNode varNode in varNodeList)
                {
                    // Children take this source's segment name, not a name of their own.
                    VarInstruction s = new VarInstruction(_segmentName,_schematicBSBGL);
                    s.InstructionInit(varNode);
                    subInstructions.Add(s);
                }
            }

            foreach (XmlNode blckListNode in blcklistNodeList)
            {
                XmlNodeList blckNodeList = blckListNode.SelectNodes("block");
                foreach (XmlNode bklckNode in blckNodeList)
                {
                    // The block type comes from the first attribute, so it must come first on each
                    // block element; a value that matches no case is skipped and produces no
                    // instruction.
                    switch (bklckNode.Attributes[0].Value)
                    {
                        case "&":
                            AndInstruction s1 = new AndInstruction(_segmentName,_schematicBSBGL);
                            s1.InstructionInit(bklckNode);
                            subInstructions.Add(s1);
                            break;

                        case "|":
                            OrInstruction s2 = new OrInstruction(_segmentName,_schematicBSBGL);
                            s2.InstructionInit(bklckNode);
                            subInstructions.Add(s2);
                            break;

                        case "^":
                            XorInstruction s3 = new XorInstruction(_segmentName,_schematicBSBGL);
                            s3.InstructionInit(bklckNode);
                            subInstructions.Add(s3);
                            break;

                        case "in":
                            InInstruction s4 = new InInstruction(_segmentName,_schematicBSBGL);
                            s4.InstructionInit(bklckNode);
                            subInstructions.Add(s4);
                            break;

                        case "out":
                            OutInstruction s5 = new OutInstruction(_segmentName,_schematicBSBGL);
                            s5.InstructionInit(bklckNode);
                            subInstructions.Add(s5);
                            break;

                        case "journal":
                            JournalInstruction s6 = new JournalInstruction(_segmentName,_schematicBSBGL);
                            s6.InstructionInit(bklckNode);
                            subInstructions.Add(s6);
                            break;

                        case "~":
                            NotInstruction s7 = new NotInstruction(_segmentName,_schematicBSBGL);
                            s7.InstructionInit(bklckNode);
                            subInstructions.Add(s7);
                            break;

                        case "T":
                            TimerInstruction s8 = new TimerInstruction(_segmentName,_schematicBSBGL);
                            s8.InstructionInit(bklckNode);
                            subInstructions.Add(s8);
                            break;

                        case "RST":
                            RstInstruction s9 = new RstInstruction(_segmentName,_schematicBSBGL);
                            s9.InstructionInit(bklckNode);
                            subInstructions.Add(s9);
                            break;
                        case "SRT":
                            SrtInstruction s10 = new SrtInstruction(_segmentName,_schematicBSBGL);
                            s10.InstructionInit(bklckNode);
                            subInstructions.Add(s10);
                            break;
                        case "MS":
                            MuxInstruction s11 = new MuxInstruction(_segmentName,_schematicBSBGL);
                            s11.InstructionInit(bklckNode);
                            subInstructions.Add(s11);
                            break;
                    }
                }
            }
        }

        public override void UpdateValue()
        {
            foreach (InstructionsBase node in subInstructions)
            {
                node.UpdateValue();
            }
        }
    }
}

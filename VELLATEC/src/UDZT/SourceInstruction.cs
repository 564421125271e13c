/*
 * Turns one schematic into a list of sub-instructions and back. InstructionInit exports the
 * editor's compile XML, then makes a VarInstruction per variable and one block instruction per
 * recognised block kind. InstructionInitFromBin walks a binary image from after the header to the
 * exit word, decoding each block from its header word. It puts variables, sorted by address, ahead
 * of the blocks and appends an exit. The resulting block descriptions go to the schematic.
 * Variable names and layout cursors live in static BlockInstruction state, so two reads must not
 * run interleaved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using SchemeEditorSystem;
using SchemeEditorSystem.descriptors;
using Unicon.Common.Connection;
using VELLATEC.HelperClasses;

namespace VELLATEC.UDZT
{
    class SourceInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;
        /// <summary>
        /// Editor descriptions collected by SetBlockList and handed to the schematic in
        /// AddBlocksOnScheme.
        /// </summary>
        List<BlockDesc> _blockList;
        public SourceInstruction(string sName, SchematicSystem schem)
            : base(sName)
        {
            _schematicBSBGL = schem;
            _blockList = new List<BlockDesc>();
        }

        /// <summary>
        /// Variables are added before any block, so they come first in SubInstructions, the same
        /// order the binary reader produces.
        /// </summary>
        public void InstructionInit(string nm)
        {
            base.InstructionInit(nm);

            // The schematic writes its compile data into an XML writer over a string. The writer
            // is flushed and closed before the string is parsed so that the whole document is
            // present.
            XmlDocument xDoc = new XmlDocument();
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);
            _schematicBSBGL.GetCompileData(xmlTextWriter);
            xmlTextWriter.Flush();
            xmlTextWriter.Close();
            stringWriter.Flush();
            xDoc.LoadXml(stringWriter.ToString());
            XmlNode rootNode = xDoc.DocumentElement;

            // Both lists are taken from the root's direct children only.
            XmlNodeList varLists = rootNode.SelectNodes("VariableList");
            XmlNodeList nodesList = rootNode.SelectNodes("BlockList");

            foreach (XmlNode varList in varLists)
            {
                XmlNodeList varNodes = varList.SelectNodes("variable");
                foreach (XmlNode varNode in varNodes)
                {
                    // Each variable uses this segment's name as its prefix and its name from the
                    // node's first attribute, which forms the memory key pins resolve against.
                    VarInstruction varInstruction = new VarInstruction(segmentName, _schematicBSBGL);
                    varInstruction.InstructionInit(varNode);
                    SubInstructions.Add(varInstruction);
                }
            }

            foreach (XmlNode listNode in nodesList)
            {
                XmlNodeList nodes = listNode.SelectNodes("block");
                foreach (XmlNode node in nodes)
                {
                    // The block kind is the node's first attribute. Each case builds the matching
                    // class with this segment's name, lets it read its pins and properties, and
                    // appends it. Kinds not listed here are skipped without error.
                    switch (node.Attributes[0].Value)
                    {
                        case "&":
                            AndInstruction andInstruction = new AndInstruction(segmentName, _schematicBSBGL);
                            andInstruction.InstructionInit(node);
                            SubInstructions.Add(andInstruction);
                            break;
                        case "|":
                            OrInstruction orInstruction = new OrInstruction(segmentName, _schematicBSBGL);
                            orInstruction.InstructionInit(node);
                            SubInstructions.Add(orInstruction);
                            break;
                        case "^":
                            XorInstruction xorInstruction = new XorInstruction(segmentName, _schematicBSBGL);
                            xorInstruction.InstructionInit(node);
                            SubInstructions.Add(xorInstruction);
                            break;
                        case "in":
                            InInstruction inInstruction = new InInstruction(segmentName, _schematicBSBGL);
                            inInstruction.InstructionInit(node);
                            SubInstructions.Add(inInstruction);
                            break;
                        case "out":
                            OutInstruction outInstruction = new OutInstruction(segmentName, _schematicBSBGL);
                            outInstruction.InstructionInit(node);
                            SubInstructions.Add(outInstruction);
                            break;
                        case "in16":
                            In16Instruction in16Instruction = new In16Instruction(segmentName, _schematicBSBGL);
                            in16Instruction.InstructionInit(node);
                            SubInstructions.Add(in16Instruction);
                            break;
                        case "out16":
                            Out16Instruction out16Instruction = new Out16Instruction(segmentName, _schematicBSBGL);
                            out16Instruction.InstructionInit(node);
                            SubInstructions.Add(out16Instruction);
                            break;
                        case "journal":
                            SysJournalInstruction sysInstruction = new SysJournalInstruction(segmentName, _schematicBSBGL);
                            sysInstruction.InstructionInit(node);
                            SubInstructions.Add(sysInstruction);
                            break;
                        case "journalA":
                            AlmJournalInstruction almInstruction = new AlmJournalInstruction(segmentName, _schematicBSBGL);
                            almInstruction.InstructionInit(node);
                            SubInstructions.Add(almInstruction);
                            break;
                        case "~":
                            NotInstruction notInstruction = new NotInstruction(segmentName, _schematicBSBGL);
                            notInstruction.InstructionInit(node);
                            SubInstructions.Add(notInstruction);
                            break;
                        case "T":
                            TimerInstruction tInstruction = new TimerInstruction(segmentName, _schematicBSBGL);
                            tInstruction.InstructionInit(node);
                            SubInstructions.Add(tInstruction);
                            break;
                        case "RST":
                            RstInstruction rstInstruction = new RstInstruction(segmentName, _schematicBSBGL);
                            rstInstruction.InstructionInit(node);
                            SubInstructions.Add(rstInstruction);
                            break;
                        case "SRT":
                            SrtInstruction srtInstruction = new SrtInstruction(segmentName, _schematicBSBGL);
                            srtInstruction.InstructionInit(node);
                            SubInstructions.Add(srtInstruction);
                            break;
                        case "MS":
                            MuxInstruction mInstruction = new MuxInstruction(segmentName, _schematicBSBGL);
                            mInstruction.InstructionInit(node);
                            SubInstructions.Add(mInstruction);
                            break;
                        case "max":
                            MaxInstruction maxInstruction = new MaxInstruction(segmentName, _schematicBSBGL);
                            maxInstruction.InstructionInit(node);
                            SubInstructions.Add(maxInstruction);
                            break;
                        case "min":
                            MinInstruction minInstruction = new MinInstruction(segmentName, _schematicBSBGL);
                            minInstruction.InstructionInit(node);
                            SubInstructions.Add(minInstruction);
                            break;
                        case "+":
                            PlusInstruction plusInstruction = new PlusInstruction(segmentName, _schematicBSBGL);
                            plusInstruction.InstructionInit(node);
                            SubInstructions.Add(plusInstruction);
                            break;
                        case "-":
                            MinusInstruction minusInstruction = new MinusInstruction(segmentName, _schematicBSBGL);
                            minusInstruction.InstructionInit(node);
                            SubInstructions.Add(minusInstruction);
                            break;
                        case "MUL":
                            MulInstruction mulInstruction = new MulInstruction(segmentName, _schematicBSBGL);
                            mulInstruction.InstructionInit(node);
                            SubInstructions.Add(mulInstruction);
                            break;
                        case "DIV":
                            DivInstruction divInstruction = new DivInstruction(segmentName, _schematicBSBGL);
                            divInstruction.InstructionInit(node);
                            SubInstructions.Add(divInstruction);
                            break;
                        case ">":
                            MoreInstruction moreInstruction = new MoreInstruction(segmentName, _schematicBSBGL);
                            moreInstruction.InstructionInit(node);
                            SubInstructions.Add(moreInstruction);
                            break;
                        case "<":
                            LessInstruction lessInstruction = new LessInstruction(segmentName, _schematicBSBGL);
                            lessInstruction.InstructionInit(node);
                            SubInstructions.Add(lessInstruction);
                            break;
                        case "MS16":
                            Mux16Instruction mux16Instruction = new Mux16Instruction(segmentName, _schematicBSBGL);
                            mux16Instruction.InstructionInit(node);
                            // Multiplexer and decoder blocks also call RevreshConst after reading
                            // their node.
                            mux16Instruction.RevreshConst();
                            SubInstructions.Add(mux16Instruction);
                            break;
                        case "D":
                            Decod16Instruction d16Instruction = new Decod16Instruction(segmentName, _schematicBSBGL);
                            d16Instruction.InstructionInit(node);
                            d16Instruction.RevreshConst();
                            SubInstructions.Add(d16Instruction);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Инициализация инструкции раздела кода из двоичного массива
        /// </summary>
        /// <param name="device"> Устройство </param>
        /// <param name="vers"> Версия устройства </param>
        /// <param name="bin"> Двоичный массив </param>
        /// <param name="schem"> Схема редактора </param>
        public void InstructionInitFromBin(string device, double vers, ushort[] bin, SchematicSystem schem, string deviceConfig)
        {
            // Layout positions and variable names are static and shared by all blocks, so they are
            // reset before each read-back.
            BlockInstruction.SetDefaultSize();
            BlockInstruction.VarNames.Clear();
            // Gives the segment the same device-based name that ProjectInstruction uses for
            // rebuilt segments.
            instructionName = device + "LogicProg";
            // index is a word offset into bin. CheckHeader returns the header size, so with a
            // 44-byte header text the first block starts at word 32.
            int index = 0;
            // A header for this device and version is built so CheckHeader compares against the
            // matching text; a mismatch throws before any block is decoded.
            HeaderInstruction headerSubinstruction = new HeaderInstruction(segmentName, device, vers);
            index += headerSubinstruction.CheckHeader(bin);
            SubInstructions.Add(headerSubinstruction);
            // Decoded blocks wait in a side list so that variables discovered while decoding can
            // be inserted ahead of them.
            List <InstructionsBase> subinstructions = new System.Collections.Generic.List<InstructionsBase>();
            // Decoding stops at the first header word equal to 1, the exit code. Each step
            // advances by the decoded block's size, so a wrong size shifts every later block.
            // Without an exit word, indexing runs off the array and throws.
            while (bin[index] != 1) // до исполнительного блока
            {
                BlockInstruction instr = GetSubinstruction(bin, index, schem);
                index += instr.GetBlockSize();
                subinstructions.Add(instr);
            }

            // By now the shared map holds every address the blocks referenced. Copying it into a
            // SortedDictionary orders variables by ascending address, such as 5, 12, 40,
            // regardless of which block used them first.
            var varNames = new SortedDictionary<ushort, string>(BlockInstruction.VarNames);
            foreach (var name in varNames)
            {
                VarInstruction varInstruction = new VarInstruction(segmentName, schem);
                varInstruction.InstructionInit(name.Value);
                SubInstructions.Add(varInstruction);
            }
            // SubInstructions now runs header, variables, blocks, then the exit appended next.
            SubInstructions.AddRange(subinstructions);

            ExitInstruction exitInstruction = new ExitInstruction(segmentName);
            SubInstructions.Add(exitInstruction);
            // Descriptions are built after all blocks exist and in list order, so the static
            // layout cursors advance block by block as each is described.
            SetBlockList(device, vers, deviceConfig);
            AddBlocksOnScheme();
        }

        /// <summary>
        /// Picks the block class from the low byte of the header word. For variable-width blocks,
        /// InitBlockSize runs before the words are copied, because the copy length comes from
        /// GetBlockSize. An unrecognised kind returns null.
        /// </summary>
        private BlockInstruction GetSubinstruction(ushort[] bin, int index, SchematicSystem schem)
        {            
            ushort hdr = bin[index];
            byte type = Common.LOBYTE(hdr);
            switch (type)
            {
                // Kinds 2 to 4 all decode as an input block; InInstruction recovers the base from
                // the kind word.
                case 2:
                case 3:
                case 4:
                    InInstruction inInstruction = new InInstruction(segmentName, schem);
                    InitInstructionFromData(inInstruction, bin, index);
                    return inInstruction;
                case 5:
                    OutInstruction outInstruction = new OutInstruction(segmentName, schem);
                    InitInstructionFromData(outInstruction, bin, index);
                    return outInstruction;
                case 6:
                    // AND, OR, XOR, plus, minus, max and min take their size argument from the
                    // header's high byte.
                    AndInstruction andInstruction = new AndInstruction(segmentName, schem);
                    andInstruction.InitBlockSize(Common.HIBYTE(hdr));
                    InitInstructionFromData(andInstruction, bin, index);
                    return andInstruction;
                case 7:
                    OrInstruction orInstruction = new OrInstruction(segmentName, schem);
                    orInstruction.InitBlockSize(Common.HIBYTE(hdr));
                    InitInstructionFromData(orInstruction, bin, index);
                    return orInstruction;
                case 8:
                    XorInstruction xorInstruction = new XorInstruction(segmentName, schem);
                    xorInstruction.InitBlockSize(Common.HIBYTE(hdr));
                    InitInstructionFromData(xorInstruction, bin, index);
                    return xorInstruction;
                case 9:
                    NotInstruction notInstruction = new NotInstruction(segmentName, schem);
                    InitInstructionFromData(notInstruction, bin, index);
                    return notInstruction;
                case 11:
                    BlockInstruction binInstruction;
                    // Kind 11 covers both flip-flop blocks: high byte 1 gives SrtInstruction, and
                    // any other value gives RstInstruction.
                    if(Common.HIBYTE(hdr) == 1)
                    {
                        binInstruction = new SrtInstruction(segmentName, schem);
                    }
                    else
                    {
                        binInstruction = new RstInstruction(segmentName, schem);
                    }
                    InitInstructionFromData(binInstruction, bin, index);
                    return binInstruction;
                case 12:
                    TimerInstruction timerInstruction = new TimerInstruction(segmentName, schem);
                    InitInstructionFromData(timerInstruction, bin, index);
                    return timerInstruction;
                case 13:
                    MuxInstruction mInstruction =  new MuxInstruction(segmentName, schem);
                    InitInstructionFromData(mInstruction, bin, index);
                    return mInstruction;
                case 16:
                    SysJournalInstruction sysJrInstruction = new SysJournalInstruction(segmentName, schem);
                    InitInstructionFromData(sysJrInstruction, bin, index);
                    return sysJrInstruction;
                case 17:
                    AlmJournalInstruction almJrInstruction = new AlmJournalInstruction(segmentName, schem);
                    InitInstructionFromData(almJrInstruction, bin, index);
                    return almJrInstruction;
                // Kinds 19 to 21 all decode as In16Instruction.
                case 19:
                case 20:
                case 21:
                    In16Instruction in16Instruction = new In16Instruction(segmentName, schem);
                    InitInstructionFromData(in16Instruction, bin, index);
                    return in16Instruction;
                case 22:
                    Out16Instruction out16Instruction = new Out16Instruction(segmentName, schem);
                    InitInstructionFromData(out16Instruction, bin, index);
                    return out16Instruction;
                case 23:
                    PlusInstruction plusInstruction = new PlusInstruction(segmentName, schem);
                    plusInstruction.InitBlockSize(Common.HIBYTE(hdr));
                    InitInstructionFromData(plusInstruction, bin, index);
                    return plusInstruction;
                case 24:
                    MinusInstruction minusInstruction = new MinusInstruction(segmentName, schem);
                    minusInstruction.InitBlockSize(Common.HIBYTE(hdr));
                    InitInstructionFromData(minusInstruction, bin, index);
                    return minusInstruction;
                case 25:
                    MulInstruction mulInstruction = new MulInstruction(segmentName, schem);
                    // Multiply and divide pass a fixed size argument of 2 instead of the high
                    // byte.
                    mulInstruction.InitBlockSize(2);
                    InitInstructionFromData(mulInstruction, bin, index);
                    return mulInstruction;
                case 26:
                    DivInstruction divInstruction = new DivInstruction(segmentName, schem);
                    divInstruction.InitBlockSize(2);
                    InitInstructionFromData(divInstruction, bin, index);
                    return divInstruction;
                case 27:
                    MaxInstruction maxInstruction = new MaxInstruction(segmentName, schem);
                    maxInstruction.InitBlockSize(Common.HIBYTE(hdr));
                    InitInstructionFromData(maxInstruction, bin, index);
                    return maxInstruction;
                case 28:
                    MinInstruction minInstruction = new MinInstruction(segmentName, schem);
                    minInstruction.InitBlockSize(Common.HIBYTE(hdr));
                    InitInstructionFromData(minInstruction, bin, index);
                    return minInstruction;
                case 29:
                    MoreInstruction moreInstruction = new MoreInstruction(segmentName, schem);
                    InitInstructionFromData(moreInstruction, bin, index);
                    return moreInstruction;
                case 30:
                    LessInstruction lessInstruction = new LessInstruction(segmentName, schem);
                    InitInstructionFromData(lessInstruction, bin, index);
                    return lessInstruction;
                case 31:
                    Mux16Instruction muxInstruction = new Mux16Instruction(segmentName, schem);
                    // Mux16 and the decoder pass the whole header word to InitBlockSize.
                    muxInstruction.InitBlockSize(bin[index]);
                    InitInstructionFromData(muxInstruction, bin, index);
                    return muxInstruction;
                case 32:
                    Decod16Instruction decodInstruction = new Decod16Instruction(segmentName, schem);
                    decodInstruction.InitBlockSize(bin[index]);
                    InitInstructionFromData(decodInstruction, bin, index);
                    return decodInstruction;
            }
            return null;
        }

        /// <summary>
        /// Copies exactly GetBlockSize words starting at index into a fresh array, so each block
        /// reads its own words from position 0. ConstrainedCopy throws if the image ends before the
        /// block does.
        /// </summary>
        private void InitInstructionFromData(BlockInstruction instruction, ushort[] bin, int index)
        {
            ushort[] tempData = new ushort[instruction.GetBlockSize()];
            Array.ConstrainedCopy(bin, index, tempData, 0, tempData.Length);
            instruction.InstructionInitFromBin(tempData);
        }

        private void SetBlockList(string device, double vers, string deviceConfig)
        {
            if (SubInstructions != null)
            {
                // OfType keeps only block instructions, so header, variable and exit entries
                // produce no description.
                foreach (var item in SubInstructions.OfType<BlockInstruction>())
                {
                    _blockList.Add(item.GetBlockDescOnInstruction(device, vers, deviceConfig));
                }
            }
        }

        private void AddBlocksOnScheme()
        {
            // Sends the descriptions along with the names from the shared variable map.
            _schematicBSBGL.AddBlockDescList(_blockList, BlockInstruction.GetVarNamesList());
        }

        public override void UpdateValue()
        {
            // Delegates to every sub-instruction in list order.
            foreach (InstructionsBase subIn in SubInstructions) subIn.UpdateValue();
        }
    }
}

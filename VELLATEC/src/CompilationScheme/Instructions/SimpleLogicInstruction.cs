/*
 * Defines the logic blocks that the schematic parser creates. Each class fixes its word count and
 * writes a code word followed by the addresses of the variables wired to its pins. A variable is
 * looked up as segment name, underscore, pin name, and 0xFFFF is written when none exists. And, Or
 * and Xor share a variable-length layout driven by the input count; the Not, timer, reset/set and
 * multiplexer blocks have fixed layouts. Wherever a pin's option is not "direct", its address word
 * gets the top bit set.
 */
using System;
using System.Linq;
using System.Xml;
using VELLATEC.HelperClasses;

namespace VELLATEC.СompilationScheme.Instructions
{
    class SimpleLogicInstruction : BlockInstruction
    {
        /// <summary>
        /// Fills the low byte of the first word; the input count is added into the high byte.
        /// </summary>
        protected UInt16 _binCode;
        protected string _asmCode = "";

        public SimpleLogicInstruction(string sName, SchematicSystem schem) : base(sName, schem){
            _blockSize = 0;
        }

        public override void InstructionInit(XmlNode blockNode)
        {
            base.InstructionInit(blockNode);

            // One code word, one output word and one word per input, so three inputs give 5 words;
            // the size must be known here because Locate runs afterwards.
            _blockSize = inputs.Count + 2;

        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new UInt16[_blockSize];
            int i = 0;

            // For a 3-input And this is 5 + 3*256 = 773 (0x0305).
            ret[i++] = (UInt16)(_binCode + inputs.Count * 256);
            UInt16 adr = (UInt16)((mm.FindObject(_segmentName + "_" + outputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + outputs[1].Name).Addr);
            ret[i++] = adr;
            // The 0x8000 bit marks a non-"direct" pin; 0xFFFF already has that bit, so an
            // unresolved address is unchanged.
            if (outputs[1].Option != "direct") ret[i-1] |= 0x8000;
             
            // Inputs are read by number from 1 to Count, so pin numbers must run consecutively
            // from 1 or a lookup throws.
            for (int j = 1; j <= inputs.Count; j++)
            {
                adr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[j].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[j].Name).Addr);
                ret[i++] = adr;
                if (inputs[j].Option != "direct") ret[i - 1] |= 0x8000;
            }
            return ret;
        }
    }
    class AndInstruction : SimpleLogicInstruction
    {
        public AndInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "And";
            _binCode = 5;
        }
        
    }
    class OrInstruction : SimpleLogicInstruction
    {
        public OrInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "Or";
            _binCode = 6;
        }
    }

    class XorInstruction : SimpleLogicInstruction
    {
        public XorInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _asmCode = "Xor";
            _binCode = 7;
        }
    }

    class NotInstruction : BlockInstruction
    {
        public NotInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 3;
        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new UInt16[_blockSize];
            int i = 0;

            // Layout: 8, then the output address with the top bit always set whatever its option,
            // then the input address with no flag; the last write does not advance i.
            ret[i++] = 8;
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + outputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + outputs[1].Name).Addr);
            ret[i++] = bAdr;
            ret[i - 1] |= 0x8000;

            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[1].Name).Addr);
            ret[i] = bAdr;

            return ret;
        }

    }
    class TimerInstruction : BlockInstruction
    {
        public TimerInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 6;
           
        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new UInt16[_blockSize];
            // The timer type goes in the high byte of the first word, so type 2 gives 11 + 512 =
            // 523; a missing or non-numeric timerType throws.
            int i = 0;
            // Байт1
            ret[i++] = (UInt16)(11 + Convert.ToUInt16(_userData["timerType"]) * 256);
            // Байт2
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + outputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + outputs[1].Name).Addr);
            ret[i++] = bAdr;
            if (outputs[1].Option != "direct") ret[i - 1] |= 0x8000;
            // Байт3
            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[1].Name).Addr);
            ret[i++] = bAdr;
            if (inputs[1].Option != "direct") ret[i - 1] |= 0x8000;
            // Байт4
            double tDouble;
            // The time string is tried as ru-RU first, where the comma is the decimal mark, then
            // en-US, then the current culture, which throws if it also fails. The order matters:
            // "1,5" reads as 1.5 under ru-RU, while en-US would take the comma as a group
            // separator and give 15.
            string tStr = _userData["time"].Trim();
            if(double.TryParse(tStr, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.GetCultureInfo("ru-RU"), out tDouble))
            {
                // Time is stored in hundredths with the fraction truncated, so 2.5 becomes 250.
                ret[i++] = (ushort)((float)tDouble * 100.0f);
            }
            else if(double.TryParse(tStr, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.GetCultureInfo("en-US"),
                out tDouble))
            {
                ret[i++] = (ushort)((float)tDouble * 100.0f);   
            }
            else
            ret[i++] = (ushort)((float)Convert.ToDouble(_userData["time"])*100.0f);
            // The last two words are written as zero.
            ret[i++] = 0;
            ret[i] = 0;
            return ret;
        }
    }
    class RstInstruction : BlockInstruction
    {
        public RstInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;

        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new UInt16[_blockSize];
            int i = 0;

            // Layout: 10, output, input 2, input 1, then a zero word; input 2 comes before input
            // 1.
            ret[i++] = 10;
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + outputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + outputs[1].Name).Addr);
            ret[i++] = bAdr;
            if (outputs[1].Option != "direct") ret[i - 1] |= 0x8000;

            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[2].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[2].Name).Addr);
            ret[i++] = bAdr;
            if (inputs[2].Option != "direct") ret[i - 1] |= 0x8000;

            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[1].Name).Addr);
            ret[i++] = bAdr;
            if (inputs[1].Option != "direct") ret[i - 1] |= 0x8000;
            ret[i++] = 0;
            return ret;
        }
       
    }

    class SrtInstruction : BlockInstruction
    {
        public SrtInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;

        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new UInt16[_blockSize];
            int i = 0;

            // Same layout as RstInstruction apart from this first word.
            ret[i++] = 266;
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + outputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + outputs[1].Name).Addr);
            ret[i++] = bAdr;
            if (outputs[1].Option != "direct") ret[i - 1] |= 0x8000;

            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[2].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[2].Name).Addr);
            ret[i++] = bAdr;
            if (inputs[2].Option != "direct") ret[i - 1] |= 0x8000;

            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[1].Name).Addr);
            ret[i++] = bAdr;
            if (inputs[1].Option != "direct") ret[i - 1] |= 0x8000;
            ret[i++] = 0;
            return ret;
        }
       
    }

    class MuxInstruction : BlockInstruction
    {
        public MuxInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 5;

        }
        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] ret = new UInt16[_blockSize];
            int i = 0;

            // Layout: 12, output, input 3, input 1, input 2; input 3 comes before the other two.
            ret[i++] = 12;
            UInt16 bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + outputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + outputs[1].Name).Addr);
            ret[i++] = bAdr;
            if (outputs[1].Option != "direct") ret[i - 1] |= 0x8000;

            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[3].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[3].Name).Addr);
            ret[i++] = bAdr;
            if (inputs[3].Option != "direct") ret[i - 1] |= 0x8000;

            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[1].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[1].Name).Addr);
            ret[i++] = bAdr;
            if (inputs[1].Option != "direct") ret[i - 1] |= 0x8000;

            bAdr = (UInt16)((mm.FindObject(_segmentName + "_" + inputs[2].Name) == null) ? 0xFFFF : mm.FindObject(_segmentName + "_" + inputs[2].Name).Addr);
            ret[i++] = bAdr;
            if (inputs[2].Option != "direct") ret[i - 1] |= 0x8000;

            return ret;
        }

    }
}

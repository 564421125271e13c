/*
 * Base for schematic blocks that occupy code memory. A block reads its pins and user properties
 * from its XML node and keeps inputs and outputs keyed by pin number. Locate reserves a code area
 * of _blockSize words, and subclasses emit their words in GenerateBin by looking up variables
 * named after the pins.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace VELLATEC.СompilationScheme.Instructions
{
    class BlockInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;
        protected int _blockSize;
        /// <summary>
        /// Keyed by the pin number attribute; subclasses index from 1, so a missing number throws
        /// KeyNotFoundException during GenerateBin.
        /// </summary>
        protected Dictionary<int, PinData> inputs= new Dictionary<int, PinData>();
        protected Dictionary<int, PinData> outputs = new Dictionary<int, PinData>();
        protected Dictionary<string, string> _userData = new Dictionary<string, string>();
        //----------------------------------------------------------------------------
        public BlockInstruction(string sName, SchematicSystem schem) : base(sName)
        {
            _blockSize = 0;
            _schematicBSBGL = schem;
        }
        //----------------------------------------------------------------------------
        public override void Locate(ref HelperClasses.MemManager mm)
        {
            // _blockSize must be final before this runs, since it fixes the size of the code area.
            _memObject = mm.Allocate(HelperClasses.MEMTYPE.CODE, _blockSize, _segmentName + "_" + name);
        }
        //----------------------------------------------------------------------------
        public override string GenerateAsm(HelperClasses.MemManager mm)
        {
            return "DATA 0x" + _memObject.Addr.ToString("X4") + "  Variable - " + name + ";\n";
        }
        //----------------------------------------------------------------------------
        public virtual void InstructionInit(XmlNode blockNode)
        {
            // Pin attributes are read by position: 0 is the name, 1 the number, 2 the side and 3
            // the option; only side "left" makes an input, and any other value makes an output.
            var PinNodes = blockNode.SelectNodes("PinData");
            foreach (XmlNode  pNode in PinNodes)
            {
                var pins = pNode.SelectNodes("Pin");
                foreach(XmlNode pin in pins)
                {
                    // Dictionary.Add throws on a repeated pin number, and also on a second call of
                    // this method for the same block.
                    if (pin.Attributes[2].Value == "left")
                        inputs.Add(Convert.ToInt32(pin.Attributes[1].Value), new PinData(pin.Attributes[0].Value, pin.Attributes[3].Value));
                    else
                        outputs.Add(Convert.ToInt32(pin.Attributes[1].Value), new PinData(pin.Attributes[0].Value, pin.Attributes[3].Value));
                }
            }
            var UserDataNodes = blockNode.SelectNodes("UserData");
            foreach (XmlNode uNode in UserDataNodes)
            {
                var userProps = uNode.SelectNodes("Prop");

                foreach (XmlNode uData in userProps)
                {
                    // Attribute 0 is the key and attribute 1 the value; a repeated key throws.
                    _userData.Add(uData.Attributes[0].Value, uData.Attributes[1].Value);
                }
            }

        }

        //............................................................
        public override int GetBinSize()
        {
            // Valid only after Locate has set _memObject.
            return _memObject.Size;
        }
    }
}

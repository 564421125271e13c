/*
 * Holds the pin and property data shared by schematic blocks and turns it into code memory and pin
 * addresses. InstructionInit reads pins and user properties from a block's XML node. Locate then
 * reserves _blockSize code words in the MemManager, so _blockSize must be final before Locate
 * runs. Subclasses call GetAddress while they generate assembly text or binary words.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    internal class BlockInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;
        protected int _blockSize;
        /// <summary>
        /// Pins are keyed by pin number, and subclasses read them as inputs[1], inputs[2] and so
        /// on, so a missing number throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<int, PinData> inputs = new Dictionary<int, PinData>();
        protected Dictionary<int, PinData> outputs = new Dictionary<int, PinData>();
        protected Dictionary<string, string> _userData = new Dictionary<string, string>();

        public BlockInstruction(string sName, SchematicSystem schem) : base(sName)
        {
            _blockSize = 0;
            _schematicBSBGL = schem;
        }

        public override void Locate(ref MemManager mm)
        {
            _memObject = mm.Allocate(MEMTYPE.CODE, _blockSize, _segmentName + "_" + name);
        }

        public virtual void InstructionInit(XmlNode blockNode)
        {
            // Pin attributes are read by position, not by name: 0 is the pin name, 1 its number, 2
            // its side and 3 its option. A side of "left" makes an input and any other value makes
            // an output. A repeated number on one side throws from Dictionary.Add.
            XmlNodeList Pins = blockNode.SelectNodes("PinData");
            foreach (XmlNode pn in Pins)
            {
                XmlNodeList PinData = pn.SelectNodes("Pin");
                foreach (XmlNode pd in PinData)
                {
                    if (pd.Attributes[2].Value == "left")
                    {
                        inputs.Add(Convert.ToInt32(pd.Attributes[1].Value), new PinData(pd.Attributes[0].Value, pd.Attributes[3].Value));
                    }
                    else
                    {
                        outputs.Add(Convert.ToInt32(pd.Attributes[1].Value), new PinData(pd.Attributes[0].Value, pd.Attributes[3].Value));
                    }
                }
            }
            XmlNodeList Dates = blockNode.SelectNodes("UserData");
            foreach (XmlNode ud in Dates)
            {
                XmlNodeList Prop = ud.SelectNodes("Prop");
                foreach (XmlNode pr in Prop)
                {
                    // Prop attribute 0 is the key and attribute 1 is the value; a repeated key
                    // throws.
                    _userData.Add(pr.Attributes[0].Value, pr.Attributes[1].Value);
                }
            }
        }

        protected ushort GetAddress(MemManager mm, PinData pinData)
        {
            // Pins with the same name in one segment resolve to the same memory object. A name
            // with no object gives 65535, and a found address is truncated to 16 bits.
            var memObj = mm.FindObject(_segmentName + "_" + pinData._name);
            return (ushort)(memObj == null ? 65535 : memObj.Addr);
        }

        public override int GetBinSize()
        {
            // This is the size reserved in Locate, so it is available only after Locate.
            return _memObject.Size;
        }
    }
}

/*
 * Holds a pin's name and option text, and a VarInstruction that turns one XML variable element
 * into a single data word. The instruction takes its name from the element's first attribute,
 * allocates one DATA word called "segment_name" in Locate, and prints a one-line DATA listing
 * entry. UpdateValue pushes that word's current value back to the schematic under the same name.
 */
using System.Xml;
using VELLATEC.HelperClasses;
using SchemeEditorSystem.descriptors;

namespace VELLATEC.MR771
{
    internal class PinData
    {
        public string _name;
        public string _option;

        public PinData(string name, string dir)
        {
            _name = name;
            _option = dir;
        }
    }

    internal class VarInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;

        public VarInstruction(string sName, SchematicSystem schem) : base(sName)
        {
            _schematicBSBGL = schem;
        }

        public void InstructionInit(XmlNode varNode)
        {
            // Only the first attribute is read, so the variable's name has to come first on the
            // element.
            name = varNode.Attributes[0].Value;
        }

        public override void Locate(ref MemManager mm)
        {
            _memObject = mm.Allocate(MEMTYPE.DATA, 1, _segmentName + "_" + name);
        }

        public override string GenerateAsm(MemManager mm)
        {
            return "DATA 0x" + _memObject.Addr.ToString("X4") + "  Variable - " + name + ";\n";
        }

        public override void UpdateValue()
        {
            _schematicBSBGL.SetVarableValue(name, _memObject.Value);
        }
    }
}

/*
 * Represents one schematic variable. Its name comes from the first attribute of its XML node, and
 * Locate gives it one data word named segment, underscore, name. UpdateValue copies that word's
 * value back into the schematic; with no GetBinSize override it adds no code words.
 */
using System.Xml;

namespace VELLATEC.СompilationScheme.Instructions
{
    class VarInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;
        //-------------------------------------------------
        public VarInstruction(string sName, SchematicSystem schem) : base(sName)
        {
            _schematicBSBGL = schem;
        }
        //-------------------------------------------------
        public void InstructionInit(XmlNode varNode)
        {
            name = varNode.Attributes[0].Value;
        }
        //-------------------------------------------------
        public override void Locate(ref HelperClasses.MemManager mm)
        {
            _memObject = mm.Allocate(HelperClasses.MEMTYPE.DATA, 1, _segmentName + "_" + name);
        }
        //-------------------------------------------------
        public override void UpdateValue()
        {

            // Relies on _memObject from Locate, so a variable that has not been located cannot be
            // updated.
            _schematicBSBGL.SetVarableValue(name, _memObject.Value);
        }
    }
}

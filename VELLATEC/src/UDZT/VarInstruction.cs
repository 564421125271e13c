/*
 * Represents one schematic variable. It reserves a single data word under the key segment_name,
 * which BlockInstruction.GetAddress looks up to wire pins. It prints the word in the assembly
 * listing and copies the word's value back to the schematic variable of the same name.
 */
using System.Xml;
using SchemeEditorSystem;
using VELLATEC.HelperClasses;

namespace VELLATEC.UDZT
{
    class VarInstruction: InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;

        public VarInstruction(string sName, SchematicSystem schem)
            : base(sName)
        {
            _schematicBSBGL = schem;
        }

        /// <summary>
        /// Used by the binary reader, where the name is the decimal address text or a stored name.
        /// </summary>
        public override void InstructionInit(string name)
        {
            instructionName = name;
        }

        public void InstructionInit(XmlNode varNode)
        {
            instructionName = varNode.Attributes[0].Value;
        }

        public override void Locate(ref MemManager mm)
        {
            _memObject = mm.Allocate(MEMTYPE.DATA, 1, segmentName + "_" + instructionName);
        }

        public override string GenerateAsm(MemManager mm)
        {
            string asm = "DATA 0x" + _memObject.Addr.ToString("X4") +"  Variable - "+instructionName + ";\n";
            return asm;
        }

        public override void UpdateValue()
        {
           // Needs Locate to have run first, since _memObject is set there.
           _schematicBSBGL.SetVarableValue(instructionName, _memObject.Value);
        }
    }
}

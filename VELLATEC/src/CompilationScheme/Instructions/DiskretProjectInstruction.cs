/*
 * Root of the first project tree. Each AddInstruction call wraps a schematic in a
 * SourceInstruction whose segment name is the source name plus a running counter, e.g. adding
 * "Main" twice gives "Main0" and "Main1", so variables from the two never share a memory name.
 * Clear resets the counter along with the list.
 */
using VELLATEC.HelperClasses;

namespace VELLATEC.СompilationScheme.Instructions
{
    class DiskretProjectInstruction : InstructionsBase
    {
        private int _segmentConuter;
        //------------------------------------------------------
        public DiskretProjectInstruction(string sName) : base(sName)
        {
            _segmentConuter = 0;
        }
        //------------------------------------------------------
        public override void Clear()
        {
            base.Clear();
            _segmentConuter = 0;
        }
        //------------------------------------------------------
        public void AddInstruction(string sourceName, SchematicSystem schem)
        {
            SourceInstruction srcInst = new SourceInstruction(sourceName + _segmentConuter, schem);
            srcInst.InstructionInit(sourceName);

            subInstructions.Add(srcInst);
            _segmentConuter++;
        }

    }
}

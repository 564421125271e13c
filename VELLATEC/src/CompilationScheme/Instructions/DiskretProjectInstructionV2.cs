/*
 * Root of the second project tree, built the same way as the first but with SourceInstructionV2
 * children. The segment name is the source name plus a running counter, so "Main" added twice
 * gives "Main0" and "Main1"; Clear resets the counter.
 */
using VELLATEC.HelperClasses;

namespace VELLATEC.СompilationScheme.Instructions
{
    class DiskretProjectInstructionV2 : InstructionsBase
    {
        private int _segmentConuter;
        //------------------------------------------------------
        public DiskretProjectInstructionV2(string sName) : base(sName)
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
            SourceInstructionV2 srcInst = new SourceInstructionV2(sourceName + _segmentConuter, schem);
            srcInst.InstructionInit(sourceName);

            subInstructions.Add(srcInst);
            _segmentConuter++;
        }

    }
}

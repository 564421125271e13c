/*
 * Root of the instruction tree. Each added source becomes a SourceInstruction named after the
 * source plus a running segment counter. AddHeaderAndExitInstruction then puts a header first and
 * an exit last, and Clear resets the counter so that names restart at 0.
 */
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    internal class ProjectInstruction : InstructionsBase
    {
        private int _segment;

        public ProjectInstruction(string sName) : base(sName)
        {
            _segment = 0;
        }

        public override void Clear()
        {
            _segment = 0;
            base.Clear();
        }
        public void AddInstruction(string sourceName, SchematicSystem schem)
        {
            // Adding "src" twice gives the segments src0 and src1.
            SourceInstruction sStart = new SourceInstruction(sourceName + _segment, schem);
            sStart.InstructionInit(sourceName + _segment);
            _subInstructions.Add(sStart);
            _segment++;
        }


        /// <summary>
        /// Each call inserts another header at the front and another exit at the end.
        /// </summary>
        public void AddHeaderAndExitInstruction(string devName, double version)
        {
            HeaderInstruction sStart = new HeaderInstruction(_segmentName, devName, version);
            _subInstructions.Insert(0, sStart);
            ExitInstruction end = new ExitInstruction(_segmentName);
            _subInstructions.Add(end);
        }
    }
}

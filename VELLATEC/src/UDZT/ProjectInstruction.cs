/*
 * Top level of a logic program. It collects source segments, either compiled from the schematic or
 * rebuilt from a binary image, and names each by a running segment counter. It can wrap the
 * segments with a header first and an exit last.
 */
using SchemeEditorSystem;
using SchemeEditorSystem.descriptors;
using Unicon.Common.Connection;
using VELLATEC.HelperClasses;

namespace VELLATEC.UDZT
{
    class ProjectInstruction : InstructionsBase
    {
        private int _segment;

        public ProjectInstruction(string sName)
            : base(sName)
        {
 
        }

        /// <summary>
        /// Restarts segment numbering along with the base state.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _segment = 0;
        }

        public void AddInstruction(string sourceName, SchematicSystem schem)
        {
            SourceInstruction instruction = new SourceInstruction(sourceName + _segment.ToString(), schem);
            // Segments get names like sourceName0, sourceName1, and so on, in the order they are
            // added.
            instruction.InstructionInit(sourceName + _segment.ToString());
            SubInstructions.Add(instruction);
            _segment++;
        }

        /// <summary>
        /// The header is inserted at the front and the exit appended, so call this after adding
        /// segments for the exit to end the list.
        /// </summary>
        public void AddHeaderAndExitInstruction(string device, double version)
        {
            HeaderInstruction headerInstruction = new HeaderInstruction(segmentName, device, version);
            SubInstructions.Insert(0, headerInstruction);

            ExitInstruction exitInstruction = new ExitInstruction(segmentName);
            SubInstructions.Add(exitInstruction);
        }

        /// <summary>
        /// Создание сегментов кода из двоичного массива
        /// </summary>
        /// <param name="scheme">Схема редактора</param>
        /// <param name="bin">Двоичный массив</param>
        public void AddInstruction(SchematicSystem scheme, ushort[] bin, string device, double vers, string deviceConfig = "")
        {
            // Rebuilt segments are named from the device, for example a device plus LogicProg plus
            // the counter.
            string sourceName = device + "LogicProg";
            SourceInstruction instruction = new SourceInstruction(sourceName + _segment.ToString(), scheme);
            instruction.InstructionInitFromBin(device, vers, bin, scheme, deviceConfig);
            SubInstructions.Add(instruction);
            _segment++;
        }
    }
}

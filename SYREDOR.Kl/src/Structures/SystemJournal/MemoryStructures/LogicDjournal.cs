/*
 * Wraps one logic-journal word, laid out at offset 0, and exposes it read-only, once as a number
 * and once as a string.
 */
using SYREDOR.Kl.Structures.IntermediateStructures;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;
using Unicon.Common.Connection;

namespace SYREDOR.Kl.Structures.SystemJournal.MemoryStructures
{
    public class LogicDjournal : StructBase
    {
        [Layout(0)] private ushort _p;

        public ushort PBit
        {
            // Selects all sixteen bits, 0–15, of the word.
            get { return (ushort)Common.GetBits(this._p, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15); }
        }

        public string P
        {
            // Both properties derive from _p on each get, so they change together when the word is
            // refilled.
            get { return Common.GetBitsHEX(false, _p); }
        }
    }
}

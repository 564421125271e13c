/*
 * Holds a block of 128 journal records and maps them to device read slots, one per record.
 */
using SYREDOR.Devices;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR5.v55.SystemJournal.Structures
{
    public class SystemJournalStructV55 : StructBase
    {
        private const int RECORD_COUNT = 128;

        [Layout(0, Count = RECORD_COUNT)]
        private SystemJournalRecordStructV55[] _records;
        
        public SystemJournalRecordStructV55[] Records => this._records;

        public override object GetSlots(ushort start, bool slotArray, int slotLen)
        {
            int count = RECORD_COUNT;
            Device.slot[] slots = new Device.slot[count];
            
            for (int i = 0; i < count; i++)
            {
                // Each slot covers eight words from its start, and starts are 16 apart: start 0
                // gives (0,8), (16,24), up to (2032,2040).
                slots[i] = new Device.slot(start, (ushort) (start + 8));
                start += 16; //РАЗМЕР СТРУКТУРЫ = 16
            }
            return slots;
        }
    }
}

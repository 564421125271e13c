/*
 * Presents one system journal record as an IAlarmJournalRecord. StructBase decodes the nested
 * JournalRecord at layout 0, and each property forwards to it, so Time, Msg and Type depend on the
 * Strings tables being loaded.
 */
using SYREDOR.Kl.Structures.IntermediateStructures;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;
using SYREDOR.Interfaces;

namespace SYREDOR.Kl.Structures.SystemJournal.MemoryStructures
{
    public class SvchAlarmJournalStruct : StructBase, IAlarmJournalRecord
    {
        #region [Private fields]   

        [Layout(0)] private JournalRecord _record;
        #endregion [Private fields]

        #region [Properties]
        public string Time
        {
            get { return _record.DateString; }
        }

        public string Msg
        {
            get { return _record.Message; }
        }

        public string Type
        {
            get { return _record.Type; }
        }

        public string Val1
        {
            get { return _record.Val1ToString; }
        }

        public string Val2
        {
            get { return _record.Val2ToString; }
        }

        public ushort NumAlarm
        {
            get { return _record.Numalarm; }
            // Writes go to the record's Numalarm, which stores the whole value but reads back only
            // bits 0 to 5.
            set { _record.Numalarm = value; }
        }

        #endregion [Properties]
    }
}

using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR301.SystemJournal.Structures
{
    /// <summary>
    /// Журнал системы с адреса 0x2100: 32 записи по 8 слов, до страницы журнала аварий (0x2200).
    /// Перед чтением журнал обновляется записью слова 0x2000.
    /// </summary>
    public class SystemJournalStruct : StructBase
    {
        private const int RECORD_COUNT = 32;

        [Layout(0, Count = RECORD_COUNT)] private SystemJournalRecordStruct[] _records;

        public SystemJournalRecordStruct[] Records
        {
            get { return this._records; }
        }
    }
}

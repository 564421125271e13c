using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.DeviceSetpointStructures.Bases.DateAndTime;

namespace SYREDOR.MR301.SystemJournal.Structures
{
    /// <summary>
    /// Запись журнала системы: код сообщения и время (8 слов)
    /// </summary>
    public class SystemJournalRecordStruct : StructBase
    {
        [Layout(0)] private ushort _message;
        [Layout(1)] private DateTimeStruct _dateTime;

        public ushort Message
        {
            get { return this._message; }
        }

        public DateTimeStruct DateTime
        {
            get { return this._dateTime; }
        }

        public bool IsEmpty
        {
            get { return 0 == this._message && this._dateTime.IsEmpty; }
        }
    }
}

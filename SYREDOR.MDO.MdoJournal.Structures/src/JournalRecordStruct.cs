using System.Runtime.InteropServices;

namespace SYREDOR.MDO.MdoJournal.Structures
{
    /// <summary>
    /// Запись журнала системы: код сообщения, год, месяц, число, часы, минуты, секунды, миллисекунды
    /// (8 слов, как записи журналов системы других устройств)
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JournalRecordStruct
    {
        private ushort _message;
        private ushort _year;
        private ushort _month;
        private ushort _date;
        private ushort _hour;
        private ushort _minute;
        private ushort _second;
        private ushort _millisecond;

        /// <summary>
        /// Слово k = array[2k] | array[2k+1] &lt;&lt; 8
        /// </summary>
        public void InitStruct(byte[] array)
        {
            ushort Word(int k) => (ushort)(array[2 * k] | array[2 * k + 1] << 8);
            this._message = Word(0);
            this._year = Word(1);
            this._month = Word(2);
            this._date = Word(3);
            this._hour = Word(4);
            this._minute = Word(5);
            this._second = Word(6);
            this._millisecond = Word(7);
        }

        public ushort[] GetValues()
        {
            return new[] { this._message, this._year, this._month, this._date, this._hour, this._minute, this._second, this._millisecond };
        }
    }
}

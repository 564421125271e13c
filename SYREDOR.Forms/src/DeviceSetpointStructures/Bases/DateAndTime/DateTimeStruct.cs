using System;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Forms.DeviceSetpointStructures.Bases.DateAndTime
{
    /// <summary>
    /// Дата и время устройства: год (две цифры), месяц, день, час, минута, секунда, миллисекунды -
    /// по слову
    /// </summary>
    public class DateTimeStruct : StructBase
    {
        private const string DATE_TIME_PATTERN = "{0:d2}.{1:d2}.{2:d2} {3:d2}:{4:d2}:{5:d2},{6:d2}";

        [Layout(0)] private ushort _year;
        [Layout(1)] private ushort _month;
        [Layout(2)] private ushort _day;
        [Layout(3)] private ushort _hour;
        [Layout(4)] private ushort _minute;
        [Layout(5)] private ushort _second;
        [Layout(6)] private ushort _millisecond;

        public bool IsEmpty
        {
            get { return 0 == this._year + this._month + this._day + this._hour + this._minute + this._second + this._millisecond; }
        }

        /// <summary>
        /// Записывает дату и время; год устройства - последние две цифры
        /// </summary>
        public void SetDateTime(DateTime value)
        {
            this._year = (ushort)(value.Year % 100);
            this._month = (ushort)value.Month;
            this._day = (ushort)value.Day;
            this._hour = (ushort)value.Hour;
            this._minute = (ushort)value.Minute;
            this._second = (ushort)value.Second;
            this._millisecond = (ushort)value.Millisecond;
        }

        public override string ToString()
        {
            return string.Format(DATE_TIME_PATTERN, this._day, this._month, this._year, this._hour, this._minute,
                this._second, this._millisecond);
        }
    }
}

/*
 * Decodes one system journal record of eight 16-bit words: a message code, then the date and time
 * parts. Callers check IsEmpty to skip blank entries, then read the formatted time and the message
 * text from the shared StringsSj table.
 */
using System;
using SYREDOR.Devices;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR5.v55.SystemJournal.Structures
{
    public class SystemJournalRecordStructV55 : StructBase
    {
        #region [Constants]
        
        private const string DATE_TIME_PATTERN = "{0:d2}.{1:d2}.{2:d2} {3:d2}:{4:d2}:{5:d2},{6:d2}";
        
        #endregion [Constants]

        #region [Private fields]

        /// <summary>
        /// The Layout indices set the word order: message code first, then year, month, day, hour,
        /// minute, second and millisecond.
        /// </summary>
        [Layout(0)] private ushort _message;
        [Layout(1)] private ushort _year;
        [Layout(2)] private ushort _month;
        [Layout(3)] private ushort _date;
        [Layout(4)] private ushort _hour;
        [Layout(5)] private ushort _minute;
        [Layout(6)] private ushort _second;
        [Layout(7)] private ushort _millisecond;
        #endregion [Private fields]

        #region [Properties]
        
        public bool IsEmpty
        {
            get
            {
                int sum;
                // The sum of eight ushorts fits in int, and it is zero only when every word is
                // zero.
                sum = _year + _month + _date + _hour + _minute + _second + _millisecond + _message;
                return 0 == sum;
            }
        }
        /// <summary>
        /// Day comes first, with at least two digits per part: day 5, month 3, year 21, 14:07:09,
        /// ms 7 gives "05.03.21 14:07:09,07".
        /// </summary>
        public string GetRecordTime => string.Format(DATE_TIME_PATTERN, this._date, this._month, this._year, this._hour, this._minute, this._second, this._millisecond);
        
        public string GetRecordMessage
        {
            get
            {
                // Codes 149 to 213 inclusive skip the table and show a numbered text: the code
                // minus the table's entry count.
                if ((this._message >= 149) && (this._message <= 213))
                {
                    return string.Format("СООБЩЕНИЕ СПЛ N {0}", (this._message - StringsSj.SystemJournalMessages.Count));
                }
                // Other codes index the table when in range, and any code beyond it is shown as
                // its plain number.
                return (this._message < StringsSj.SystemJournalMessages.Count) ? StringsSj.SystemJournalMessages[(int)this._message] : this._message.ToString();
            }
        }
        #endregion [Properties]
    }
}

/*
 * Holds one oscillogram journal record as read from the device, in the field order set by the
 * Layout attributes, and derives display text and buffer positions from it. The formatted
 * properties feed the journal table row (GetRecord) and the .hdr/.cfg texts. For page reading,
 * Point, Begin, Len, After and SizeReference locate the recording in a word buffer of
 * FULL_OSC_SIZE words split into 1024-word pages, whose positions wrap past its end.
 */
using System.Collections.Generic;
using System.Globalization;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR5.v70.Oscilloscope.Structures
{
    public class OscJournalStructV70 : StructBase
    {
        private const string DATE_PATTERN = "{0:d2}.{1:d2}.{2:d2}";
        private const string TIME_PATTERN = "{0:d2}:{1:d2}:{2:d2}.{3:d2}";
        private const string NUMBER_PATTERN = "{0}";
        private const int FULL_OSC_SIZE = 0x7C000;
        private const int PAGE_SIZE_IN_WORD = 1024;

        /// <summary>
        /// Stage names are indexed by _numberDefence, with index 0 empty; a new list is built on
        /// each access, and an index beyond the last entry throws ArgumentOutOfRangeException.
        /// </summary>
        private static List<string> Stages
        {
            get
            {
                return new List<string>
                {
                    "",
                    "I>",
                    "I>>",
                    "I>>>",
                    "I>>>>",
                    "I2>",
                    "I2>>",
                    "I0>",
                    "I0>>",
                    "In>",
                    "In>>",
                    "Ig>",
                    "I2/I1",
                    "F>",
                    "F>>",
                    "F<",
                    "F<<",
                    "U>",
                    "U>>",
                    "U<",
                    "U<<",
                    "U2>",
                    "U2>>",
                    "U0>",
                    "U0>>",
                    "ВЗ-1",
                    "ВЗ-2",
                    "ВЗ-3",
                    "ВЗ-4",
                    "ВЗ-5",
                    "ВЗ-6",
                    "ВЗ-7",
                    "ВЗ-8",
                    "ОМП"
                };
            }
        }

        /// <summary>
        /// Number of the record in the journal, set by the journal loader on each record it keeps.
        /// </summary>
        public int RecordIndex;

        [Layout(0)] private ushort _reserv;
        [Layout(1)] private ushort _year;
        [Layout(2)] private ushort _month;
        [Layout(3)] private ushort _date;
        [Layout(4)] private ushort _hour;
        [Layout(5)] private ushort _minute;
        [Layout(6)] private ushort _second;
        [Layout(7)] private ushort _millisecond;
        [Layout(8)] private int _ready;
        [Layout(9)] private int _point;
        [Layout(10)] private int _begin;
        [Layout(11)] private int _len;
        [Layout(12)] private int _after;
        [Layout(13)] private ushort _numberDefence;
        /// <summary>
        /// Words per sample; a value of 0 marks the record as empty through IsEmpty.
        /// </summary>
        [Layout(14)] private ushort _sizeReference;

        public ushort FullOscSizeInPages { get { return 0x1F0; } }
        public ushort PageSize { get { return PAGE_SIZE_IN_WORD; } }
        public int LoadedFullOscSizeInWords { get { return FULL_OSC_SIZE; } }
        public string Stage { get { return Stages[_numberDefence]; } }
        /// <summary>
        /// Row values in column order: number, date, time, stage, Len, ready flag, Point, end,
        /// Begin, After and SizeReference.
        /// </summary>
        public object[] GetRecord { get { return new object[] { GetNumber, GetDate, GetTime, Stage, Len, _ready, Point, GetEnd, Begin, After, SizeReference }; } }
        /// <summary>
        /// The non-short-circuit | evaluates both tests; either one marks the record empty, which
        /// ends journal reading.
        /// </summary>
        public bool IsEmpty { get { return SizeReference == 0 | _ready != 0; } }

        public ushort OscStartIndex
        {
            get
            {
                // Page that holds Point; for example, Point 2100 lies in page 2.
                return (ushort)(Point / PAGE_SIZE_IN_WORD);
            }
        }

        private string GetNumber
        {
            get
            {
                // Displayed numbers start at 1, and record 0 gets an extra suffix.
                var result = string.Format(NUMBER_PATTERN, RecordIndex+1);
                if (RecordIndex==0)
                {
                    result += "(посл.)";
                }
                return result;
            }
        }
        /// <summary>
        /// GetTime prints _millisecond unchanged with two digits, while the DateTime-based texts
        /// multiply it by 10, so a value of 45 shows as .45 here and as .450 there.
        /// </summary>
        public string GetTime { get { return string.Format(TIME_PATTERN, _hour, _minute, _second, _millisecond); } }
        public string GetDate { get { return string.Format(DATE_PATTERN, _date, _month, _year); } }

        public string GetFormattedDateTimeAlarm(int alarm)
        {
            try
            {
                // Invalid field values make the DateTime constructor throw
                // ArgumentOutOfRangeException, which is caught below so the unshifted text is
                // returned instead.
                var date = new System.DateTime(_year, _month, _date, _hour, _minute, _second, _millisecond * 10);
                // Example: a record time of 12:00:00.450 with alarm 800 gives 11:59:59.650.
                var newDate = date.AddMilliseconds(-alarm);
                return string.Format("{0:D2}/{1:D2}/{2:D2},{3:D2}:{4:D2}:{5:D2}.{6:D3}", newDate.Month, newDate.Day, newDate.Year, newDate.Hour, newDate.Minute, newDate.Second, newDate.Millisecond);
            }
            catch (System.Exception)
            {
                return GetFormattedDateTime;
            }
        }
        /// <summary>
        /// Month first, then day and year, each with at least two digits, and milliseconds as three
        /// digits after the ×10 scaling.
        /// </summary>
        public string GetFormattedDateTime { get { return string.Format("{0:D2}/{1:D2}/{2:D2},{3:D2}:{4:D2}:{5:D2}.{6:D3}", _month, _date, _year, _hour, _minute, _second, _millisecond * 10); } }

        private string GetEnd
        {
            get
            {
                // End word of the recording; past FULL_OSC_SIZE (507904) the wrapped position
                // follows in brackets, so Point 500000, Len 1000 and SizeReference 16 show "516000
                // [8096]".
                int end = Point + Len * SizeReference;
                return end > FULL_OSC_SIZE
                    ? string.Format("{0} [{1}]", end, end - FULL_OSC_SIZE)
                    : end.ToString(CultureInfo.InvariantCulture);
            }
        }

        public int Len { get { return _len; } }
        public int After { get { return _after; } }
        public int Begin { get { return _begin; } }
        public int Point { get { return _point; } }
        public ushort SizeReference { get { return _sizeReference; } }
    }
}

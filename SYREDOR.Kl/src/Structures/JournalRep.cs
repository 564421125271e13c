/*
 * Uses the same 13-word record layout as JournalRecord but exposes only the date and time, decoded
 * the same way, with the other words held as reserve arrays. KlDevice.GetJournal creates a fresh
 * instance only to learn the record size in words when it sizes a journal buffer.
 */
using System;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;
using Unicon.Common.Connection;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Формат записи в журнале.
    /// </summary>
    public class JournalRep : StructBase
    {
        /// <summary>
        /// Only offsets 0, 3, 4, 6, 7, 8 and 12 are mapped; the words between them are held in
        /// reserve fields.
        /// </summary>
        [Layout(0)] private ushort _msg;
        [Layout(1, Count = 2)] private ushort[] _reserve1;
        [Layout(3)] private ushort _type;
        [Layout(4)] ushort _val;
        [Layout(5)] ushort _reserve2;
        [Layout(6)] ushort _date;
        [Layout(7)] ushort _year;
        [Layout(8)] ushort _ms;
        [Layout(9, Count = 3)] ushort[] _reserve3;
        [Layout(12)] ushort _cnt;

        /// <summary>
        /// The hour is the low byte of _ms and the minute its high byte.
        /// </summary>
        public int HourInt
        {
            get { return (int)Common.GetBits(this._ms, 0, 1, 2, 3, 4, 5, 6, 7); }
        }

        public int MinuteInt
        {
            get { return (int)Common.GetBits(this._ms, 8, 9, 10, 11, 12, 13, 14, 15) >> 8; }
        }

        /// <summary>
        /// Formats as zero-padded day.month.year hour:minute:second. The year is the raw low byte
        /// of _year with no century added, so 24 prints as 0024.
        /// </summary>
        public string DateString
        {
            get
            {
                return String.Format(@"{0:00}.{1:00}.{2:0000} {3:00}:{4:00}:{5:00}", DayInt, MounthInt, YearInt,
                    HourInt, MinuteInt, SecondInt);
            }
        }

        public int DayInt
        {
            get { return (int)Common.GetBits(this._date, 0, 1, 2, 3, 4, 5, 6, 7); }
        }

        public int MounthInt
        {
            get { return (int)Common.GetBits(this._date, 8, 9, 10, 11, 12, 13, 14, 15) >> 8; }
        }

        public int YearInt
        {
            get { return (int)Common.GetBits(this._year, 0, 1, 2, 3, 4, 5, 6, 7); }
        }

        public int SecondInt
        {
            get { return (int)Common.GetBits(this._year, 8, 9, 10, 11, 12, 13, 14, 15) >> 8; }
        }
    }
}

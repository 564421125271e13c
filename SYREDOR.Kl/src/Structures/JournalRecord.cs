/*
 * Decodes one unit journal record laid out as 13 words: message number, two reserve words, type,
 * two values, three date-time words, three more values and a counter. Callers get raw numbers as
 * invariant-culture strings, with type 0x9C turning Value into fixed text. The record time comes
 * in two formats: Date by division and DateString from bit fields with zero padding.
 */
using System;
using System.Globalization;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;
using Unicon.Common.Connection;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Формат записи в журнале.
    /// </summary>
    public class JournalRecord : StructBase
    {
        #region [Private fields]

        [Layout(0)] private ushort _msg;
        [Layout(1, Count = 2)] private ushort[] _reserve;
        [Layout(3)] private ushort _type;
        [Layout(4)] ushort _val1;
        [Layout(5)] ushort _val2;
        [Layout(6)] ushort _date;
        [Layout(7)] ushort _year;
        [Layout(8)] ushort _ms;
        [Layout(9)] private ushort _val3;
        [Layout(10)] ushort _val4;
        [Layout(11)] ushort _val5;
        [Layout(12)] ushort _cnt;

        #endregion [Private fields]

        #region [Properties]

        public string Message
        {
            get { return this._msg.ToString(CultureInfo.InvariantCulture); }
        }

        public string Type
        {
            get { return this._type.ToString(CultureInfo.InvariantCulture); }
        }

        public string Value
        {
            get
            {
                // Type 0x9C replaces the value with the text for a pressed reset; any other type
                // shows _val1 as a number.
                if (this._type == 0x9C)
                    return "нажат сброс";
                return this._val1.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string Date
        {
            // Decoded by arithmetic, without padding. For _date 0x0305, _year 0x0718 and _ms
            // 0x0907 the result is "5.3.2024 7:9:7". 2000 is added to the year, whereas YearInt
            // adds nothing.
            get { return String.Format("{0}.{1}.{2} {3}:{4}:{5}", this._date % 256, this._date / 256, 2000 + this._year % 256, this._ms % 256, this._ms / 256, this._year / 256); }
        }

        public int Index
        {
            get { return (int)this._msg; }
        }

        #endregion [Properties]

        /// <summary>
        /// The hour is the low byte of _ms and the minute its high byte shifted down by 8, the same
        /// split that Date makes by division.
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
        /// Unlike Date, it pads each field and prints YearInt without adding 2000, so a low year
        /// byte of 24 prints as 0024.
        /// </summary>
        public string DateString
        {
            get { return String.Format(@"{0:00}.{1:00}.{2:0000} {3:00}:{4:00}:{5:00}", DayInt, MounthInt, YearInt, HourInt , MinuteInt, SecondInt ); }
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
            get { return (int)Common.GetBits(this._year, 0, 1, 2, 3, 4, 5, 6, 7); ; }
        }

        /// <summary>
        /// The seconds share a word with the year, which sits in the low byte of _year while the
        /// seconds sit in its high byte.
        /// </summary>
        public int SecondInt
        {
            get { return (int)Common.GetBits(this._year, 8, 9, 10, 11, 12, 13, 14,15) >> 8; }
        }
    }
}

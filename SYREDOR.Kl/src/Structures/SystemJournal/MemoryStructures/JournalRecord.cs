/*
 * Decodes one 12-word system journal record: type, message number, alarm number, three reserve
 * words, three date-time words and three parameters. Message and Type text come from the tables
 * that Strings.Init loads, looked up by the raw message word and by bit 0 of the type word.
 * Strings must therefore be loaded before these properties are read.
 */
using System;
using SYREDOR.Kl.Structures.IntermediateStructures;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;
using Unicon.Common.Connection;

namespace SYREDOR.Kl.Structures.SystemJournal.MemoryStructures
{
    public class JournalRecord : StructBase
    {
        [Layout(0)] private ushort _type;
        [Layout(1)] private ushort _message;
        [Layout(2)] ushort _numalarm;
        [Layout(3,Count = 3)] private ushort[] _reserve; // Неизвестный резерв
        [Layout(6)] private ushort _date1;
        [Layout(7)] private ushort _year;
        [Layout(8)] private ushort _ms;
        [Layout(9)] ushort _param1;
        [Layout(10)] ushort _param2;
        [Layout(11)] ushort _param3;

        /// <summary>
        /// The date words sit at offsets 6 to 8, as in the other journal records, and are decoded
        /// the same way without adding a century.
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
            get { return (int)Common.GetBits(this._date1, 0, 1, 2, 3, 4, 5, 6, 7); }
        }

        public int HourInt
        {
            get { return (int)Common.GetBits(this._ms, 0, 1, 2, 3, 4, 5, 6, 7); }
        }

        public int MinuteInt
        {
            get { return (int)Common.GetBits(this._ms, 8, 9, 10, 11, 12, 13, 14, 15) >> 8; }
        }

        public int MounthInt
        {
            get { return (int)Common.GetBits(this._date1, 8, 9, 10, 11, 12, 13, 14, 15) >> 8; }
        }

        public int YearInt
        {
            get { return (int)Common.GetBits(this._year, 0, 1, 2, 3, 4, 5, 6, 7); }
        }

        public int SecondInt
        {
            get { return (int)Common.GetBits(this._year, 8, 9, 10, 11, 12, 13, 14, 15) >> 8; }
        }

        public string Message
        {
            // An index past the end of SysJournalMessages throws ArgumentOutOfRangeException, so a
            // message word of 5 needs at least six entries.
            get { return Strings.SysJournalMessages[this.MessageIndex]; }
        }

        public string Type //Строка для типа
        {
            get { return Strings.SysJournalTypes[this.TypeIndex]; }
        }

        public int MessageIndex //индекс сообщения
        {
            get { return (int)this._message; }
        }

        public int TypeIndex //Прочитанный индекс типа неисправности
        {
            // Only bit 0 counts, so the index is always 0 or 1; a type word of 3 gives 1.
            get { return Common.GetBit(this._type, 0) ? 1 : 0; }
        }

        public ushort Numalarm //Номер неисправности
        {
            get
            { 
                // Keeps bits 0 to 5, a range of 0 to 63, while the setter stores the whole value,
                // so setting 70 reads back as 6.
                return (ushort)Common.GetBits(this._numalarm, 0, 1, 2, 3, 4, 5);
            }
            set
            {
                _numalarm = value;
            }
        }

        public string Val1ToString
        {
            get { return this._param1.ToString(); }
        }

        public string Val2ToString
        {
            get { return this._param2.ToString(); }
        }
    }
}

using System.Runtime.InteropServices;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Запись журнала аварий (20 слов, образ памяти младшим байтом вперёд); MPZ02 берёт её размер
    /// для чтения страницы 0x2200
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AlarmJournal
    {
        public ushort Message;
        public ushort Year;
        public ushort Month;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public ushort Millisecond;
        public byte Code;
        public byte Reserve;
        public byte Phase;
        public byte Type;
        public ushort Value;
        public ushort Ia;
        public ushort Ib;
        public ushort Ic;
        public ushort Io;
        public ushort Ig;
        public ushort I0;
        public ushort I1;
        public ushort I2;
        public byte InSignals1;
        public byte InSignals2;
    }
}

/*
 * Maps the two words of a journal header, read through KlDevice's header entities at 14336 and
 * 18432: word 0 is a message counter and word 1 a record count, both read-only to callers.
 */
using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Заголовок журнала
    /// </summary>
    public class JournalHeader : StructBase
    {
        [Layout(0)] private ushort _messageCounter;
        [Layout(1)] private ushort _countRecord;

        [DisplayName("Счётчик сообщений")]
        public ushort MessageCounter
        {
            get { return _messageCounter; }
        }

        [DisplayName("Количество записей")]
        public ushort CountRecord
        {
            get { return _countRecord; }
        }
    }
}

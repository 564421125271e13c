using System;
using SYREDOR.Devices;
using SYREDOR.Kl;

namespace SYREDOR.MLK10
{
    /// <summary>
    /// Входы и выходы, часы и системные ошибки МЛК10 (форма КЛ по именам свойств устройства)
    /// </summary>
    public class Mlk10InOutForm : KlInOutForm
    {
        public Mlk10InOutForm()
        {
        }

        public Mlk10InOutForm(Device device) : base(device)
        {
        }

        public override Type FormDevice => typeof(MLK10);
    }

    /// <summary>
    /// Конфигурация МЛК10: RS-232, RS-485, запросы к модулям и аналоговый канал (форма КЛ по именам
    /// свойств устройства)
    /// </summary>
    public class Mlk10Configuration : KlConfiguration
    {
        public Mlk10Configuration()
        {
        }

        public Mlk10Configuration(Device device) : base(device)
        {
        }

        public override Type FormDevice => typeof(MLK10);
    }

    /// <summary>
    /// Журнал МЛК10 через GetJournal. Заголовка с числом записей у МЛК10 нет, а адрес и длина журнала
    /// в файлах не названы: 16 записей по 13 слов с 0x3800, как область журналов МЛК.
    /// </summary>
    public class Mlk10JournalForm : KlJournalsForm
    {
        public const ushort JOURNAL_START = 0x3800;
        public const int JOURNAL_RECORDS = 16;

        public Mlk10JournalForm()
        {
        }

        public Mlk10JournalForm(Device device) : base(device)
        {
            this.AddJournal("Журнал", () => this.ReadRecords(((MLK10)device).GetJournal("Журнал", JOURNAL_RECORDS, JOURNAL_START), false));
        }

        public override Type FormDevice => typeof(MLK10);
    }
}

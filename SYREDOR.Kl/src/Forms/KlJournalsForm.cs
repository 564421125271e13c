using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;
using SYREDOR.Kl.Structures;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Системный журнал и журнал логики блока КЛ и МЛК: заголовок (счётчик сообщений и число
    /// записей), затем записи сразу за заголовком (0x3802 и 0x4802). Сообщения системного журнала
    /// расшифровываются по Strings.SysJournalMessages. Устройство без заголовков (МЛК10) добавляет
    /// свой журнал через AddJournal.
    /// </summary>
    public class KlJournalsForm : Form, IFormView
    {
        private const ushort SYS_JOURNAL_RECORDS = 0x3802;
        private const ushort LOGIC_JOURNAL_RECORDS = 0x4802;

        private readonly Device _device;
        private readonly DataGridView _grid = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
        };
        private readonly PropertyGrid _headerGrid = new PropertyGrid { Dock = DockStyle.Top, Height = 70, ToolbarVisible = false, HelpVisible = false, Visible = false };
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public KlJournalsForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(640, 440);
            this.AddColumn("Number", "№");
            this.AddColumn("Date", "Дата");
            this.AddColumn("Message", "Сообщение");
            this.AddColumn("Type", "Тип");
            this.AddColumn("Value", "Значение");
            this._buttons.Controls.Add(this._status);
            this.Controls.Add(this._grid);
            this.Controls.Add(this._headerGrid);
            this.Controls.Add(this._buttons);
        }

        /// <summary>
        /// device - KlDevice, MLK или MLK10: заголовки журналов берутся по именам свойств устройства
        /// </summary>
        public KlJournalsForm(Device device) : this()
        {
            this._device = device;
            if (FormBinding.Entity(device, "SysJournalHeader") is MemoryEntity<JournalHeader> sysHeader)
                this.BindJournal(sysHeader, "Системный журнал", SYS_JOURNAL_RECORDS, true);
            if (FormBinding.Entity(device, "LogicJournalHeader") is MemoryEntity<JournalHeader> logicHeader)
                this.BindJournal(logicHeader, "Журнал логики", LOGIC_JOURNAL_RECORDS, false);
        }

        private void BindJournal(MemoryEntity<JournalHeader> header, string name, ushort start, bool system)
        {
            this._headerGrid.Visible = true;
            FormBinding.Bind(this, header, this._status, () =>
            {
                this._headerGrid.SelectedObject = header.Value;
                int count = header.Value.CountRecord;
                this.ReadRecords(count == 0 ? null : (MemoryEntity<Journal>)((dynamic)this._device).GetJournal(name, name, count, start), system);
            });
            this.AddJournal(name, () => header.LoadStruct());
        }

        /// <summary>
        /// Кнопка журнала на панели формы
        /// </summary>
        protected void AddJournal(string name, Action read)
        {
            Button button = new Button { Text = name, AutoSize = true };
            button.Click += (sender, e) => read();
            this._buttons.Controls.Add(button);
            this._buttons.Controls.SetChildIndex(button, this._buttons.Controls.Count - 2);
        }

        /// <summary>
        /// Читает записи журнала и показывает их; null - журнал пуст
        /// </summary>
        protected void ReadRecords(MemoryEntity<Journal> journal, bool system)
        {
            if (journal == null)
            {
                this.ShowRecords(new Journal(0), system);
                return;
            }
            FormBinding.Bind(this, journal, this._status, () => this.ShowRecords(journal.Value, system));
            this._status.Text = "Чтение журнала...";
            journal.LoadStruct();
        }

        private void ShowRecords(Journal journal, bool system)
        {
            this._grid.DataSource = journal.Records.Select((record, i) => new
            {
                Number = i + 1,
                record.Date,
                Message = system && record.Index < Strings.SysJournalMessages.Count ? Strings.SysJournalMessages[record.Index] : record.Message,
                record.Type,
                record.Value
            }).ToList();
            this._grid.AutoResizeColumns();
            this._status.Text = "Записей в журнале: " + journal.Records.Length;
        }

        private void AddColumn(string property, string header)
        {
            this._grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = property, HeaderText = header });
        }

        #region IFormView Members

        public virtual Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => this.GetType();

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.information_icon.ToBitmap();

        public string NodeName => "Журналы";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

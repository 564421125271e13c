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
    /// расшифровываются по Strings.SysJournalMessages.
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
        private readonly PropertyGrid _headerGrid = new PropertyGrid { Dock = DockStyle.Top, Height = 70, ToolbarVisible = false, HelpVisible = false };
        private readonly Button _sysButton = new Button { Text = "Системный журнал", AutoSize = true };
        private readonly Button _logicButton = new Button { Text = "Журнал логики", AutoSize = true };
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
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this._sysButton, this._logicButton, this._status });
            this.Controls.Add(this._grid);
            this.Controls.Add(this._headerGrid);
            this.Controls.Add(buttons);
        }

        /// <summary>
        /// device - KlDevice или MLK: сущности берутся по именам их свойств
        /// </summary>
        public KlJournalsForm(Device device) : this()
        {
            this._device = device;
            dynamic view = device;
            this.BindJournal(this._sysButton, (MemoryEntity<JournalHeader>)view.SysJournalHeader, "Системный журнал", SYS_JOURNAL_RECORDS, true);
            this.BindJournal(this._logicButton, (MemoryEntity<JournalHeader>)view.LogicJournalHeader, "Журнал логики", LOGIC_JOURNAL_RECORDS, false);
        }

        private void BindJournal(Button button, MemoryEntity<JournalHeader> header, string name, ushort start, bool system)
        {
            FormBinding.Bind(this, header, this._status, () =>
            {
                this._headerGrid.SelectedObject = header.Value;
                this.ReadRecords(name, header.Value.CountRecord, start, system);
            });
            button.Click += (sender, e) => header.LoadStruct();
        }

        private void ReadRecords(string name, int count, ushort start, bool system)
        {
            if (count == 0)
            {
                this.ShowRecords(new Journal(0), system);
                return;
            }
            MemoryEntity<Journal> journal = ((dynamic)this._device).GetJournal(name, name, count, start);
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

        public Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => typeof(KlJournalsForm);

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.information_icon.ToBitmap();

        public string NodeName => "Журналы";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

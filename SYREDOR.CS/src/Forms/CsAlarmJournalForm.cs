using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;

namespace SYREDOR.CS.Forms
{
    /// <summary>
    /// Журнал аварий ТЦС100: сведения о журнале (0x600), затем записи с 0x610
    /// </summary>
    public class CsAlarmJournalForm : Form, IFormView
    {
        private readonly CS _device;
        private readonly DataGridView _grid = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
        };
        private readonly Button _readButton = new Button { Text = "Прочитать", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public CsAlarmJournalForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(760, 420);
            this.AddColumn("Time", "Время");
            this.AddColumn("Message", "Сообщение");
            this.AddColumn("Value", "Значение");
            this.AddColumn("Discret_1", "Дискреты 1-10");
            this.AddColumn("Discret_2", "Дискреты 11-20");
            this.AddColumn("Discret_3", "Дискреты 21-30");
            this.AddColumn("Discret_4", "Дискреты 31-40");
            this.AddColumn("Relay", "Реле");
            this.AddColumn("Kis", "КИС");
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this._readButton, this._status });
            this.Controls.Add(this._grid);
            this.Controls.Add(buttons);
        }

        public CsAlarmJournalForm(CS device) : this()
        {
            this._device = device;
            this._readButton.Click += (sender, e) =>
            {
                this._status.Text = "Чтение журнала...";
                this._device.LoadJournalInfo();
            };
            this._device.AlarmJournalInfoLoadOk += this.OnJournalInfoLoadOk;
            this._device.AlarmJournalInfoLoadFail += this.OnJournalLoadFail;
            this._device.AlarmJournalLoadFail += this.OnJournalLoadFail;
            this._device.AllAlarmJournalLoadOk += this.OnJournalLoadOk;
            this.FormClosed += (sender, e) =>
            {
                this._device.AlarmJournalInfoLoadOk -= this.OnJournalInfoLoadOk;
                this._device.AlarmJournalInfoLoadFail -= this.OnJournalLoadFail;
                this._device.AlarmJournalLoadFail -= this.OnJournalLoadFail;
                this._device.AllAlarmJournalLoadOk -= this.OnJournalLoadOk;
            };
        }

        private void AddColumn(string property, string header)
        {
            this._grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = property, HeaderText = header });
        }

        private void OnJournalInfoLoadOk(object sender)
        {
            this._device.ReadJournal();
        }

        private void OnJournalLoadOk(object sender)
        {
            HandlerHelper.CreateActionHandler(this, () =>
            {
                this._grid.DataSource = this._device.Journal.Records;
                this._grid.AutoResizeColumns();
                this._status.Text = "Записей в журнале: " + this._device.Journal.Records.Length;
            })();
        }

        private void OnJournalLoadFail(object sender)
        {
            HandlerHelper.CreateActionHandler(this, () => this._status.Text = "Ошибка чтения журнала")();
        }

        #region IFormView Members

        public Type FormDevice => typeof(CS);

        public bool Multishow => false;

        public Type ClassType => typeof(CsAlarmJournalForm);

        public bool ForceShow => false;

        public Image NodeImage => SYREDOR.Framework.Properties.Resources.ja;

        public string NodeName => "Журнал аварий";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

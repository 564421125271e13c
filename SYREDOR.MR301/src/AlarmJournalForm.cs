using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Interfaces;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Журнал аварий МПЗ-02pro. Читается постранично (страница 0x2200 после сброса индекса) или
    /// цепочкой записей с 0x2800; сначала читаются входные сигналы, токи пересчитываются по ТТ и ТТНП.
    /// </summary>
    public class AlarmJournalForm : Form, IFormView
    {
        private const string EMPTY_MESSAGE = "Журнал пуст";
        /// <summary>
        /// Первая запись цепочки: MPZ02 запрашивает следующие сам, пока не встретит пустую
        /// </summary>
        private const ushort FIRST_RECORD_START = 0x2800;
        private const ushort RECORD_SIZE = 20;

        private readonly MPZ02 _device;
        private DataGridView _records;
        private Label _status;
        private bool _paged;

        public AlarmJournalForm()
        {
            this.InitializeComponent();
        }

        public AlarmJournalForm(MPZ02 device) : this()
        {
            this._device = device;
            Handler inputSignalsLoaded = sender => this.BeginInvoke(new Action(this.StartJournal));
            Handler inputSignalsNotLoaded = sender => this.BeginInvoke(new Action(() => this._status.Text = "Входные сигналы не прочитаны"));
            Handler indexSaved = sender => this.BeginInvoke(new Action(this._device.LoadAlarmJournal));
            Handler pageLoaded = sender => this.BeginInvoke(new Action(this.OnPageLoaded));
            Handler journalNotLoaded = sender => this.BeginInvoke(new Action(() => this._status.Text = "Журнал не прочитан"));
            IndexHandler recordLoaded = (sender, index) => this.BeginInvoke(new Action(() => this.OnRecordLoaded(index)));
            IndexHandler recordNotLoaded = (sender, index) => this.BeginInvoke(new Action(() => this._status.Text = "Запись " + (index + 1) + " не прочитана"));
            Handler chainLoaded = sender => this.BeginInvoke(new Action(this.ShowCount));

            device.AlarmJournalInputSignalsLoadOK += inputSignalsLoaded;
            device.AlarmJournalInputSignalsLoadFail += inputSignalsNotLoaded;
            device.AlarmJournalSaveOK += indexSaved;
            device.AlarmJournalSaveFail += journalNotLoaded;
            device.AlarmJournalLoadOK += pageLoaded;
            device.AlarmJournalLoadFail += journalNotLoaded;
            device.AlarmJournalRecordLoadOk += recordLoaded;
            device.AlarmJournalRecordLoadFail += recordNotLoaded;
            device.AlarmJournalLoadOk += chainLoaded;
            this.FormClosed += (s, e) =>
            {
                device.RemoveAlarmJournal();
                device.AlarmJournalInputSignalsLoadOK -= inputSignalsLoaded;
                device.AlarmJournalInputSignalsLoadFail -= inputSignalsNotLoaded;
                device.AlarmJournalSaveOK -= indexSaved;
                device.AlarmJournalSaveFail -= journalNotLoaded;
                device.AlarmJournalLoadOK -= pageLoaded;
                device.AlarmJournalLoadFail -= journalNotLoaded;
                device.AlarmJournalRecordLoadOk -= recordLoaded;
                device.AlarmJournalRecordLoadFail -= recordNotLoaded;
                device.AlarmJournalLoadOk -= chainLoaded;
            };
        }

        private void InitializeComponent()
        {
            this._records = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                RowHeadersVisible = false
            };
            foreach (string column in new[] { "№", "Сообщение", "Время", "Код", "Значение", "Ia", "Ib", "Ic", "Io", "Ig", "I0", "I1", "I2", "Входы 1-8", "Входы 9-16" })
            {
                this._records.Columns.Add(column, column);
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            Button paged = new Button { Text = "Прочитать постранично", AutoSize = true };
            paged.Click += (s, e) => this.Read(true);
            Button chained = new Button { Text = "Прочитать по записям", AutoSize = true };
            chained.Click += (s, e) => this.Read(false);
            buttons.Controls.Add(paged);
            buttons.Controls.Add(chained);
            this._status = new Label { Dock = DockStyle.Bottom, Height = 20 };

            this.Controls.Add(this._records);
            this.Controls.Add(buttons);
            this.Controls.Add(this._status);
            this.ClientSize = new Size(700, 400);
        }

        private void Read(bool paged)
        {
            this._paged = paged;
            this._records.Rows.Clear();
            this._status.Text = "Чтение...";
            this._device.AlarmJournallLoadInputSignals();
        }

        private void StartJournal()
        {
            if (this._paged)
            {
                this._device.SaveAlarmJournalIndex();
            }
            else
            {
                this._device.LoadSlot(this._device.DeviceNumber, new Device.slot(FIRST_RECORD_START, FIRST_RECORD_START + RECORD_SIZE),
                    "LoadALRecord0_" + this._device.DeviceNumber, this._device);
            }
        }

        private void OnPageLoaded()
        {
            // Время читается первым: его свойство обновляет буфер, из которого берутся остальные
            string time = this._device.AlarmJournalRecTime;
            if (EMPTY_MESSAGE == this._device.AlarmJournalMSG)
            {
                this.ShowCount();
                return;
            }
            this._records.Rows.Add(this._records.Rows.Count + 1, this._device.AlarmJournalMSG, time,
                this._device.AlarmJournalCODE, this._device.AlarmJournalTYPE_VALUE, this._device.AlarmJournalIA,
                this._device.AlarmJournalIB, this._device.AlarmJournalIC, this._device.AlarmJournalIo,
                this._device.AlarmJournalIG, this._device.AlarmJournalI0, this._device.AlarmJournalI1,
                this._device.AlarmJournalI2, this._device.AlarmJournalInSignals1, this._device.AlarmJournalInSignals2);
            if (this._records.Rows.Count < MPZ02.ALARMJOURNAL_RECORD_CNT)
            {
                this._device.LoadAlarmJournal();
            }
            else
            {
                this.ShowCount();
            }
        }

        private void OnRecordLoaded(int index)
        {
            MPZ02.AlarmRecord record = this._device.AlarmJournal[index];
            this._records.Rows.Add(index + 1, record.msg, record.time, record.code, record.type_value, record.Ia,
                record.Ib, record.Ic, record.Io, record.Ig, record.I0, record.I1, record.I2, record.inSignals1,
                record.inSignals2);
        }

        private void ShowCount()
        {
            this._status.Text = this._records.Rows.Count == 0 ? EMPTY_MESSAGE : "Записей: " + this._records.Rows.Count;
        }

        #region [IFormView]
        public Type FormDevice
        {
            get { return typeof(MPZ02); }
        }

        public bool Multishow
        {
            get { return false; }
        }

        public Type ClassType
        {
            get { return typeof(AlarmJournalForm); }
        }

        public bool ForceShow
        {
            get { return false; }
        }

        public Image NodeImage
        {
            get { return Framework.Properties.Resources.ja; }
        }

        public string NodeName
        {
            get { return "Журнал аварий"; }
        }

        public INodeView[] ChildNodes
        {
            get { return new INodeView[0]; }
        }

        public bool Deletable
        {
            get { return false; }
        }
        #endregion [IFormView]
    }
}

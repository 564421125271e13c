using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;
using SYREDOR.MR301.SystemJournal.Structures;

namespace SYREDOR.MR301.SystemJournal
{
    /// <summary>
    /// Журнал системы МПЗ-02pro: запись слова обновления журнала, затем чтение журнала; показываются
    /// записи до первой пустой. Тексты сообщений в файлах устройства не даны, поэтому показывается
    /// код сообщения.
    /// </summary>
    public class SystemJournalForm : Form, IFormView
    {
        private const string EMPTY_MESSAGE = "Журнал пуст";

        private readonly MPZ02 _device;
        private DataGridView _records;
        private Label _status;

        public SystemJournalForm()
        {
            this.InitializeComponent();
        }

        public SystemJournalForm(MPZ02 device) : this()
        {
            this._device = device;
            MemoryEntityOperationComplite numberWritten = HandlerHelper.CreateReadArrayHandler(this, device.SystemJournal.LoadStruct);
            MemoryEntityOperationComplite recordRead = HandlerHelper.CreateReadArrayHandler(this, this.OnJournalRead);
            MemoryEntityOperationComplite readFail = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Журнал не прочитан");
            device.RefreshSystemJournal.AllWriteOk += numberWritten;
            device.RefreshSystemJournal.AllWriteFail += readFail;
            device.SystemJournal.AllReadOk += recordRead;
            device.SystemJournal.AllReadFail += readFail;
            this.FormClosed += (s, e) =>
            {
                device.RefreshSystemJournal.RemoveStructQueries();
                device.SystemJournal.RemoveStructQueries();
                device.RefreshSystemJournal.AllWriteOk -= numberWritten;
                device.RefreshSystemJournal.AllWriteFail -= readFail;
                device.SystemJournal.AllReadOk -= recordRead;
                device.SystemJournal.AllReadFail -= readFail;
            };
        }

        private void InitializeComponent()
        {
            this._records = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            foreach (string column in new[] { "№", "Время", "Сообщение" })
            {
                this._records.Columns.Add(column, column);
            }
            Button read = new Button { Text = "Прочитать", AutoSize = true, Dock = DockStyle.Top };
            read.Click += this.OnRead;
            this._status = new Label { Dock = DockStyle.Bottom, Height = 20 };

            this.Controls.Add(this._records);
            this.Controls.Add(read);
            this.Controls.Add(this._status);
            this.ClientSize = new Size(500, 380);
        }

        private void OnRead(object sender, EventArgs e)
        {
            this._records.Rows.Clear();
            this._status.Text = "Чтение...";
            this._device.RefreshSystemJournal.Value.Word = 0;
            this._device.RefreshSystemJournal.SaveStruct6();
        }

        private void OnJournalRead()
        {
            foreach (SystemJournalRecordStruct record in this._device.SystemJournal.Value.Records)
            {
                if (record.IsEmpty)
                {
                    break;
                }
                this._records.Rows.Add(this._records.Rows.Count + 1, record.DateTime.ToString(), "Сообщение " + record.Message);
            }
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
            get { return typeof(SystemJournalForm); }
        }

        public bool ForceShow
        {
            get { return false; }
        }

        public Image NodeImage
        {
            get { return Framework.Properties.Resources.js; }
        }

        public string NodeName
        {
            get { return "Журнал системы"; }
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

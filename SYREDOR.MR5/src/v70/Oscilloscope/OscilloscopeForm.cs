using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;
using SYREDOR.MR5.v70.Oscilloscope.HelpClasses;
using SYREDOR.MR5.v70.Oscilloscope.Loaders;
using SYREDOR.MR5.v70.Oscilloscope.Structures;

namespace SYREDOR.MR5.v70.Oscilloscope
{
    /// <summary>
    /// Осциллограф МПЗ-03: журнал осциллографа читается по записям; осциллограмма выбранной записи
    /// читается по страницам и пересчитывается по коэффициентам трансформаторов, прочитанным из
    /// устройства; её можно сохранить в файлы COMTRADE (.hdr, .cfg, .dat) и открыть снова.
    /// </summary>
    public class OscilloscopeForm : Form, IFormView
    {
        private const string FILE_FILTER = "Осциллограмма COMTRADE (*.cfg)|*.cfg";

        private readonly MPZ03 _device;
        private readonly OscJournalLoader _journalLoader;
        private readonly OscPageLoader _pageLoader;
        private OscJournalStructV70 _record;
        private CountingListV70 _oscillogram;
        private int _pagesRead;
        /// <summary>
        /// Коэффициенты запрошены этой формой: их чтение, запрошенное другой формой, осциллограмму не читает
        /// </summary>
        private bool _measureAsked;
        private DataGridView _records;
        private Button _saveButton;
        private Label _oscillogramInfo;
        private Label _status;

        public OscilloscopeForm()
        {
            this.InitializeComponent();
        }

        public OscilloscopeForm(MPZ03 device) : this()
        {
            this._device = device;
            this._journalLoader = new OscJournalLoader(device);
            this._pageLoader = new OscPageLoader(device);
            this._journalLoader.ReadRecordOk += HandlerHelper.CreateActionHandler(this, () => this._status.Text = "Прочитано записей: " + this._journalLoader.RecordNumber);
            this._journalLoader.AllJournalReadOk += HandlerHelper.CreateActionHandler(this, this.OnJournalRead);
            this._journalLoader.ReadJournalFail += HandlerHelper.CreateActionHandler(this, () => this._status.Text = "Журнал не прочитан");
            this._pageLoader.PageRead += HandlerHelper.CreateActionHandler(this, () =>
                this._status.Text = string.Format("Прочитано страниц: {0} из {1}", ++this._pagesRead, this._pageLoader.PagesCount));
            this._pageLoader.OscReadSuccessful += HandlerHelper.CreateActionHandler(this, this.OnOscillogramRead);
            this._pageLoader.OscReadStopped += HandlerHelper.CreateActionHandler(this, () => this._status.Text = "Чтение осциллограммы остановлено");
            MemoryEntityOperationComplite measureRead = HandlerHelper.CreateReadArrayHandler(this, () => this.OnMeasureAnswer(() => this._pageLoader.StartRead(this._record)));
            MemoryEntityOperationComplite measureFail = HandlerHelper.CreateReadArrayHandler(this, () => this.OnMeasureAnswer(() => this._status.Text = "Коэффициенты трансформаторов не прочитаны"));
            MemoryEntityOperationComplite pageFail = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Осциллограмма не прочитана");
            device.MeasureTrans.AllReadOk += measureRead;
            device.MeasureTrans.AllReadFail += measureFail;
            device.SetStartPage70.AllWriteFail += pageFail;
            device.OscPage70.AllReadFail += pageFail;
            this.FormClosed += (s, e) =>
            {
                this._pageLoader.StopRead();
                this._journalLoader.Close();
                this._pageLoader.Close();
                device.MeasureTrans.AllReadOk -= measureRead;
                device.MeasureTrans.AllReadFail -= measureFail;
                device.SetStartPage70.AllWriteFail -= pageFail;
                device.OscPage70.AllReadFail -= pageFail;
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
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
            };
            foreach (string column in new[] { "№", "Дата", "Время", "Ступень", "Длительность, мс", "Готовность", "Точка", "Конец", "Начало", "После аварии, мс", "Слов в отсчёте" })
            {
                this._records.Columns.Add(column, column);
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            Button readJournal = new Button { Text = "Прочитать журнал", AutoSize = true };
            readJournal.Click += this.OnReadJournal;
            Button readOscillogram = new Button { Text = "Загрузить осциллограмму", AutoSize = true };
            readOscillogram.Click += this.OnReadOscillogram;
            Button stop = new Button { Text = "Остановить", AutoSize = true };
            stop.Click += (s, e) => this._pageLoader.StopRead();
            this._saveButton = new Button { Text = "Сохранить", AutoSize = true, Enabled = false };
            this._saveButton.Click += this.OnSave;
            Button open = new Button { Text = "Открыть", AutoSize = true };
            open.Click += this.OnOpen;
            buttons.Controls.AddRange(new Control[] { readJournal, readOscillogram, stop, this._saveButton, open });
            this._oscillogramInfo = new Label { Dock = DockStyle.Bottom, Height = 20, Text = "Осциллограмма не загружена" };
            this._status = new Label { Dock = DockStyle.Bottom, Height = 20 };

            this.Controls.Add(this._records);
            this.Controls.Add(buttons);
            this.Controls.Add(this._oscillogramInfo);
            this.Controls.Add(this._status);
            this.ClientSize = new Size(700, 380);
        }

        private void OnReadJournal(object sender, EventArgs e)
        {
            this._records.Rows.Clear();
            this._status.Text = "Чтение журнала...";
            this._journalLoader.Reset();
            this._journalLoader.StartReadJournal();
        }

        private void OnJournalRead()
        {
            foreach (OscJournalStructV70 record in this._journalLoader.OscRecords)
            {
                this._records.Rows.Add(record.GetRecord);
            }
            this._status.Text = this._records.Rows.Count == 0 ? "Журнал пуст" : "Записей: " + this._records.Rows.Count;
        }

        private void OnReadOscillogram(object sender, EventArgs e)
        {
            if (this._records.CurrentRow == null)
            {
                this._status.Text = "Выберите запись журнала";
                return;
            }
            this._record = this._journalLoader.OscRecords[this._records.CurrentRow.Index];
            this._pagesRead = 0;
            this._status.Text = "Чтение осциллограммы...";
            // Коэффициенты читаются перед каждой осциллограммой; их чтение запускает чтение страниц
            this._measureAsked = true;
            this._device.MeasureTrans.LoadStruct();
        }

        private void OnMeasureAnswer(Action action)
        {
            if (this._measureAsked)
            {
                this._measureAsked = false;
                action();
            }
        }

        private void OnOscillogramRead()
        {
            this._oscillogram = new CountingListV70(this._pageLoader.ResultArray, this._record, this._device.MeasureTrans.Value);
            this.ShowOscillogram("Осциллограмма записи " + (this._record.RecordIndex + 1));
        }

        private void ShowOscillogram(string source)
        {
            this._oscillogramInfo.Text = string.Format("{0}: {1}, отсчётов {2}, авария на отсчёте {3}", source,
                this._oscillogram.DateAndTime, this._oscillogram.Count, this._oscillogram.Alarm);
            this._saveButton.Enabled = true;
        }

        private void OnSave(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = FILE_FILTER })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this._oscillogram.Save(dialog.FileName);
                    this._status.Text = "Осциллограмма сохранена в " + dialog.FileName;
                }
            }
        }

        private void OnOpen(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = FILE_FILTER })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    this._oscillogram = CountingListV70.Load(dialog.FileName);
                    this.ShowOscillogram("Файл " + dialog.FileName);
                    this._status.Text = "Осциллограмма открыта";
                }
                catch (Exception error)
                {
                    this._status.Text = "Файл не открыт: " + error.Message;
                }
            }
        }

        #region [IFormView]
        public Type FormDevice
        {
            get { return typeof(MPZ03); }
        }

        public bool Multishow
        {
            get { return false; }
        }

        public Type ClassType
        {
            get { return typeof(OscilloscopeForm); }
        }

        public bool ForceShow
        {
            get { return false; }
        }

        public Image NodeImage
        {
            get { return Framework.Properties.Resources.oscilloscope.ToBitmap(); }
        }

        public string NodeName
        {
            get { return "Осциллограф"; }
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

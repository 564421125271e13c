using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Измерения МПЗ-02pro: аналоговые сигналы и диагностика, читаемые циклически, и дата/время
    /// устройства
    /// </summary>
    public class MeasuringForm : Form, IFormView
    {
        /// <summary>
        /// Категории свойств MPZ02, показываемые формой
        /// </summary>
        internal static readonly string[] Categories = { "Аналоговые сигналы", "Дискретные сигналы", "Cигналы внешних защит" };

        private readonly MPZ02 _device;
        private PropertyGrid _grid;
        private Label _dateTime;
        private DateTimePicker _newDateTime;
        private Label _status;

        public MeasuringForm()
        {
            this.InitializeComponent();
        }

        public MeasuringForm(MPZ02 device) : this()
        {
            this._device = device;
            this._grid.SelectedObject = new CategoryView(device, category => Array.IndexOf(Categories, category) >= 0);
            Handler refresh = sender => this.BeginInvoke(new Action(this._grid.Refresh));
            MemoryEntityOperationComplite dateTimeRead = HandlerHelper.CreateReadArrayHandler(this,
                () => this._dateTime.Text = this._device.DateAndTime.Value.ToString());
            MemoryEntityOperationComplite dateTimeWritten = HandlerHelper.CreateReadArrayHandler(this,
                () => this._status.Text = "Время записано");
            MemoryEntityOperationComplite dateTimeNotWritten = HandlerHelper.CreateReadArrayHandler(this,
                () => this._status.Text = "Время не записано");

            this.Load += (s, e) =>
            {
                device.DiagnosticLoadOk += refresh;
                device.AnalogSignalsLoadOK += refresh;
                device.DateAndTime.AllReadOk += dateTimeRead;
                device.DateAndTime.AllWriteOk += dateTimeWritten;
                device.DateAndTime.AllWriteFail += dateTimeNotWritten;
                device.LoadDiagnosticCycle();
                device.LoadAnalogSignalsCycle();
                device.DateAndTime.LoadStructCycle(TimeSpan.FromMilliseconds(1000));
            };
            this.FormClosed += (s, e) =>
            {
                device.RemoveDiagnostic();
                device.RemoveAnalogSignals();
                device.DateAndTime.RemoveStructQueries();
                device.DiagnosticLoadOk -= refresh;
                device.AnalogSignalsLoadOK -= refresh;
                device.DateAndTime.AllReadOk -= dateTimeRead;
                device.DateAndTime.AllWriteOk -= dateTimeWritten;
                device.DateAndTime.AllWriteFail -= dateTimeNotWritten;
            };
        }

        private void InitializeComponent()
        {
            this._grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

            FlowLayoutPanel dateTime = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            this._dateTime = new Label { AutoSize = true, Text = "-" };
            this._newDateTime = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm:ss" };
            Button write = new Button { Text = "Записать время", AutoSize = true };
            write.Click += this.OnWriteDateTime;
            dateTime.Controls.Add(new Label { AutoSize = true, Text = "Время устройства:" });
            dateTime.Controls.Add(this._dateTime);
            dateTime.Controls.Add(this._newDateTime);
            dateTime.Controls.Add(write);
            this._status = new Label { Dock = DockStyle.Bottom, Height = 20 };

            this.Controls.Add(this._grid);
            this.Controls.Add(dateTime);
            this.Controls.Add(this._status);
            this.ClientSize = new Size(700, 480);
        }

        private void OnWriteDateTime(object sender, EventArgs e)
        {
            this._device.DateAndTime.Value.SetDateTime(this._newDateTime.Value);
            this._device.DateAndTime.SaveStruct();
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
            get { return typeof(MeasuringForm); }
        }

        public bool ForceShow
        {
            get { return false; }
        }

        public Image NodeImage
        {
            get { return Framework.Properties.Resources.measuring.ToBitmap(); }
        }

        public string NodeName
        {
            get { return "Измерения"; }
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

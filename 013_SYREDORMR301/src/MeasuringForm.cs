using System;
using System.ComponentModel;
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
        /// Категории свойств MPZ02, показываемые формой (по сетке на категорию)
        /// </summary>
        private static readonly string[] Categories = { "Аналоговые сигналы", "Дискретные сигналы", "Cигналы внешних защит" };

        private readonly MPZ02 _device;
        private PropertyGrid[] _grids;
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
            foreach (PropertyGrid grid in this._grids)
            {
                grid.SelectedObject = device;
            }
            Handler refresh = sender => this.BeginInvoke(new Action(this.RefreshGrids));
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

        private void RefreshGrids()
        {
            foreach (PropertyGrid grid in this._grids)
            {
                grid.Refresh();
            }
        }

        private void InitializeComponent()
        {
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = Categories.Length };
            this._grids = new PropertyGrid[Categories.Length];
            for (int i = 0; i < Categories.Length; i++)
            {
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / Categories.Length));
                this._grids[i] = new PropertyGrid
                {
                    Dock = DockStyle.Fill,
                    ToolbarVisible = false,
                    BrowsableAttributes = new AttributeCollection(new CategoryAttribute(Categories[i]))
                };
                table.Controls.Add(this._grids[i], i, 0);
            }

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

            this.Controls.Add(table);
            this.Controls.Add(dateTime);
            this.Controls.Add(this._status);
            this.ClientSize = new Size(900, 500);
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

using System;
using System.Drawing;
using System.Windows.Forms;
using ITKZ.Structures;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;

namespace ITKZ.Calibrate
{
    /// <summary>
    /// Калибровка ИТКЗ: измерения для калибровки (10 слов с 0x005) и структуры коэффициентов и
    /// номинальных значений. Адрес коэффициентов и номинальных значений в файлах не указан, поэтому
    /// они только показываются и правятся на форме, без чтения и записи в устройство.
    /// </summary>
    public class CalibrateForm : Form, IFormView
    {
        private readonly Label _values = new Label { AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(6) };
        private readonly Button _readButton = new Button { Text = "Прочитать измерения", AutoSize = true };
        private readonly PropertyGrid _coefficients = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false, SelectedObject = new CalibrateCoefficients() };
        private readonly PropertyGrid _nominal = new PropertyGrid { Dock = DockStyle.Right, Width = 220, ToolbarVisible = false, HelpVisible = false, SelectedObject = new CalibrateNominalValues() };

        public CalibrateForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(520, 460);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[]
            {
                this._readButton,
                new Label { Text = "Коэффициенты и номинальные значения: адрес в устройстве не указан", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }
            });
            this.Controls.Add(this._coefficients);
            this.Controls.Add(this._nominal);
            this.Controls.Add(this._values);
            this.Controls.Add(buttons);
        }

        public CalibrateForm(Itkz device) : this()
        {
            MemoryEntityOperationComplite readOk = HandlerHelper.CreateReadArrayHandler(this, () => this._values.Text = ItkzMeasuringForm.Describe(device.MeasuringStructCalibrate.Value));
            MemoryEntityOperationComplite readFail = HandlerHelper.CreateReadArrayHandler(this, () => this._values.Text = "Ошибка чтения измерений");
            device.MeasuringStructCalibrate.AllReadOk += readOk;
            device.MeasuringStructCalibrate.AllReadFail += readFail;
            this._readButton.Click += (sender, e) => device.MeasuringStructCalibrate.LoadStruct();
            this.FormClosed += (sender, e) =>
            {
                device.MeasuringStructCalibrate.AllReadOk -= readOk;
                device.MeasuringStructCalibrate.AllReadFail -= readFail;
            };
        }

        #region IFormView Members

        public Type FormDevice => typeof(Itkz);

        public bool Multishow => false;

        public Type ClassType => typeof(CalibrateForm);

        public bool ForceShow => false;

        public Image NodeImage => ITKZ.Properties.Resources.mr100.ToBitmap();

        public string NodeName => "Калибровка";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

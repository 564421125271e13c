using System;
using System.Drawing;
using System.Windows.Forms;
using ITKZ.Structures;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Interfaces;

namespace ITKZ
{
    /// <summary>
    /// Конфигурация ИТКЗ: адрес и скорость (0x000) и уставки (с 0x002), подтверждение записью слова 0x001.
    /// До версии 4.6.0 - NumAndSpeedDevice1/Config1, с 4.6.0 - NumAndSpeedDevice2/Config2.
    /// </summary>
    public class ItkzConfigurationForm : Form, IFormView
    {
        private readonly Itkz _device;
        private readonly PropertyGrid _numAndSpeed = new PropertyGrid { Dock = DockStyle.Top, Height = 110, ToolbarVisible = false, HelpVisible = false };
        private readonly PropertyGrid _ustavki = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
        private readonly Button _readButton = new Button { Text = "Прочитать", AutoSize = true };
        private readonly Button _writeButton = new Button { Text = "Записать", AutoSize = true };
        private readonly Button _acceptButton = new Button { Text = "Подтвердить", AutoSize = true };
        private readonly NumericUpDown _acceptWord = new NumericUpDown { Maximum = ushort.MaxValue, Hexadecimal = true, Width = 70 };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public ItkzConfigurationForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(460, 400);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[]
            {
                this._readButton, this._writeButton, new Label { Text = "Слово подтверждения (0x001):", AutoSize = true, Padding = new Padding(0, 6, 0, 0) },
                this._acceptWord, this._acceptButton, this._status
            });
            this.Controls.Add(this._ustavki);
            this.Controls.Add(this._numAndSpeed);
            this.Controls.Add(buttons);
        }

        public ItkzConfigurationForm(Itkz device) : this()
        {
            this._device = device;
            if (device.VersionInIntType < 460)
            {
                this.Bind(this._numAndSpeed, device.NumAndDeviceSpeed1);
                this.Bind(this._ustavki, device.Ustavki1);
            }
            else
            {
                this.Bind(this._numAndSpeed, device.NumAndDeviceSpeed2);
                this.Bind(this._ustavki, device.Ustavki2);
            }
            this.Bind(null, device.Accept);
            this._acceptButton.Click += (sender, e) =>
            {
                this._device.Accept.Value.Word = (ushort)this._acceptWord.Value;
                this._device.Accept.SaveStruct();
            };
        }

        private void Bind<T>(PropertyGrid grid, MemoryEntity<T> entity) where T : IStruct, IStructInit, new()
        {
            if (grid != null)
            {
                grid.SelectedObject = entity.Value;
                this._readButton.Click += (sender, e) => entity.LoadStruct();
                this._writeButton.Click += (sender, e) => entity.SaveStruct();
            }
            MemoryEntityOperationComplite readOk = HandlerHelper.CreateReadArrayHandler(this, () =>
            {
                grid?.Refresh();
                this._status.Text = "Прочитано";
            });
            MemoryEntityOperationComplite readFail = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Ошибка чтения");
            MemoryEntityOperationComplite writeOk = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Записано");
            MemoryEntityOperationComplite writeFail = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Ошибка записи");
            entity.AllReadOk += readOk;
            entity.AllReadFail += readFail;
            entity.AllWriteOk += writeOk;
            entity.AllWriteFail += writeFail;
            this.FormClosed += (sender, e) =>
            {
                entity.AllReadOk -= readOk;
                entity.AllReadFail -= readFail;
                entity.AllWriteOk -= writeOk;
                entity.AllWriteFail -= writeFail;
            };
        }

        #region IFormView Members

        public Type FormDevice => typeof(Itkz);

        public bool Multishow => false;

        public Type ClassType => typeof(ItkzConfigurationForm);

        public bool ForceShow => false;

        public Image NodeImage => ITKZ.Properties.Resources.config.ToBitmap();

        public string NodeName => "Конфигурация";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

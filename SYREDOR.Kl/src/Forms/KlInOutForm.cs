using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Devices.Structures;
using SYREDOR.Interfaces;
using SYREDOR.Kl.Structures;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Входы и выходы (ОЗУ ввода-вывода), системные ошибки и выводимое значение - те из них, что
    /// есть у устройства, читаются в цикле - и часы реального времени (чтение и установка) блока КЛ,
    /// МЛК и МЛК10: у них одни имена сущностей. Длина выводимого значения в файлах не названа: одно
    /// слово с 0x1507 (за гистерезисом, как у устройства).
    /// </summary>
    public class KlInOutForm : Form, IFormView
    {
        private const ushort OUTPUT_SIGNAL_START = 0x1507;
        private const int OUTPUT_SIGNAL_SIZE = 1;

        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly PropertyGrid _clockGrid = new PropertyGrid { Dock = DockStyle.Right, Width = 260, ToolbarVisible = false, HelpVisible = false };
        private readonly Button _readClockButton = new Button { Text = "Прочитать часы", AutoSize = true };
        private readonly Button _setClockButton = new Button { Text = "Установить часы", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public KlInOutForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(680, 420);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this._readClockButton, this._setClockButton, this._status });
            this.Controls.Add(this._tabs);
            this.Controls.Add(this._clockGrid);
            this.Controls.Add(buttons);
        }

        /// <summary>
        /// device - KlDevice, MLK или MLK10: сущности берутся по именам их свойств
        /// </summary>
        public KlInOutForm(Device device) : this()
        {
            MemoryEntity<Clock> clock = ((dynamic)device).Clock;
            this._clockGrid.SelectedObject = clock.Value;
            FormBinding.Bind(this, clock, this._status, () => this._clockGrid.Refresh());
            this._readClockButton.Click += (sender, e) => clock.LoadStruct();
            this._setClockButton.Click += (sender, e) => clock.SaveStruct();
            this.AddPage(device, "UioRam", "Входы и выходы");
            this.AddPage(device, "SysErr", "Системные ошибки");
            if (FormBinding.Entity(device, "OutputSignal") is MemoryEntity<SomeStruct> output)
                this.AddPage("Выводимое значение", FormBinding.Sized(output, OUTPUT_SIGNAL_START, OUTPUT_SIGNAL_SIZE));
        }

        private void AddPage(Device device, string property, string caption)
        {
            dynamic entity = FormBinding.Entity(device, property);
            if (entity != null)
                this.AddPage(caption, entity);
        }

        private void AddPage<T>(string caption, MemoryEntity<T> entity) where T : IStruct, IStructInit, new()
        {
            this._tabs.TabPages.Add(FormBinding.GridPage(this, caption, entity, new Label()));
            this.Load += (sender, e) => entity.LoadStructCycle(TimeSpan.FromSeconds(1));
            this.FormClosed += (sender, e) => entity.RemoveStructQueries();
        }

        #region IFormView Members

        public virtual Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => this.GetType();

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.measuring.ToBitmap();

        public string NodeName => "Входы и выходы";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Interfaces;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Конфигурация блока КЛ, МЛК и МЛК10: USB или RS-232, RS-485, запросы к модулям, аналоговый
    /// канал, гистерезис и конфигурация часов - те из них, что есть у устройства; кнопки читают и
    /// записывают все области.
    /// </summary>
    public class KlConfiguration : Form, IFormView
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly Button _readButton = new Button { Text = "Прочитать", AutoSize = true };
        private readonly Button _writeButton = new Button { Text = "Записать", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public KlConfiguration()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(460, 420);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this._readButton, this._writeButton, this._status });
            this.Controls.Add(this._tabs);
            this.Controls.Add(buttons);
        }

        /// <summary>
        /// device - KlDevice, MLK или MLK10: страницы берутся по именам свойств устройства
        /// </summary>
        public KlConfiguration(Device device) : this()
        {
            this.AddPage(device, "ConfigUSB", "USB");
            this.AddPage(device, "ConfigRs232", "RS-232");
            this.AddPage(device, "ConfigRs485", "RS-485");
            this.AddPage(device, "ConfigRequest", "Запросы к модулям");
            this.AddPage(device, "CalibrovkaAnalog", "Аналоговый канал");
            this.AddPage(device, "Periphery", "Аналоговый канал");
            this.AddPage(device, "CalibrovkaGister", "Гистерезис");
            this.AddPage(device, "ClockConfig", "Конфигурация часов");
            this.AddPage(device, "NewClockConfig", "Новая конфигурация часов");
        }

        private void AddPage(Device device, string property, string caption)
        {
            dynamic entity = FormBinding.Entity(device, property);
            if (entity != null)
                this.AddPage(caption, entity);
        }

        private void AddPage<T>(string caption, MemoryEntity<T> entity) where T : IStruct, IStructInit, new()
        {
            this._tabs.TabPages.Add(FormBinding.GridPage(this, caption, entity, this._status));
            this._readButton.Click += (sender, e) => entity.LoadStruct();
            this._writeButton.Click += (sender, e) => entity.SaveStruct();
        }

        #region IFormView Members

        public virtual Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => this.GetType();

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.config.ToBitmap();

        public string NodeName => "Конфигурация";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

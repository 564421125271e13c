using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Interfaces;
using SYREDOR.Kl.Structures;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Конфигурация блока КЛ и МЛК: USB, RS-485, запросы к модулям, аналоговый канал и гистерезис;
    /// кнопки читают и записывают все области.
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
        /// device - KlDevice или MLK: сущности берутся по именам их свойств
        /// </summary>
        public KlConfiguration(Device device) : this()
        {
            dynamic view = device;
            this.AddPage("USB", (MemoryEntity<MemConfigUSB>)view.ConfigUSB);
            this.AddPage("RS-485", (MemoryEntity<MemConfigRS485>)view.ConfigRs485);
            this.AddPage("Запросы к модулям", (MemoryEntity<MemConfigRequest>)view.ConfigRequest);
            this.AddPage("Аналоговый канал", (MemoryEntity<AnalogExtConfig>)view.CalibrovkaAnalog);
            this.AddPage("Гистерезис", (MemoryEntity<GisterezisExtConfig>)view.CalibrovkaGister);
        }

        private void AddPage<T>(string caption, MemoryEntity<T> entity) where T : IStruct, IStructInit, new()
        {
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false, SelectedObject = entity.Value };
            TabPage page = new TabPage(caption);
            page.Controls.Add(grid);
            this._tabs.TabPages.Add(page);
            FormBinding.Bind(this, entity, this._status, () =>
            {
                grid.Refresh();
                grid.ExpandAllGridItems();
            });
            this._readButton.Click += (sender, e) => entity.LoadStruct();
            this._writeButton.Click += (sender, e) => entity.SaveStruct();
        }

        #region IFormView Members

        public Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => typeof(KlConfiguration);

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.config.ToBitmap();

        public string NodeName => "Конфигурация";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

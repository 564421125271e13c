using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;
using SYREDOR.Kl.Structures;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Входы и выходы (ОЗУ ввода-вывода, читается в цикле) и часы реального времени (чтение и
    /// установка) блока КЛ и МЛК: у обоих одна карта памяти и одни имена сущностей.
    /// </summary>
    public class KlInOutForm : Form, IFormView
    {
        private readonly PropertyGrid _uioRamGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
        private readonly PropertyGrid _clockGrid = new PropertyGrid { Dock = DockStyle.Right, Width = 260, ToolbarVisible = false, HelpVisible = false };
        private readonly Button _readClockButton = new Button { Text = "Прочитать часы", AutoSize = true };
        private readonly Button _setClockButton = new Button { Text = "Установить часы", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public KlInOutForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(560, 420);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this._readClockButton, this._setClockButton, this._status });
            this.Controls.Add(this._uioRamGrid);
            this.Controls.Add(this._clockGrid);
            this.Controls.Add(buttons);
        }

        /// <summary>
        /// device - KlDevice или MLK: сущности берутся по именам их свойств
        /// </summary>
        public KlInOutForm(Device device) : this()
        {
            dynamic view = device;
            MemoryEntity<UIORam> uioRam = view.UioRam;
            MemoryEntity<Clock> clock = view.Clock;
            this._uioRamGrid.SelectedObject = uioRam.Value;
            this._clockGrid.SelectedObject = clock.Value;
            FormBinding.Bind(this, uioRam, new Label(), () =>
            {
                this._uioRamGrid.Refresh();
                this._uioRamGrid.ExpandAllGridItems();
            });
            FormBinding.Bind(this, clock, this._status, () => this._clockGrid.Refresh());
            this._readClockButton.Click += (sender, e) => clock.LoadStruct();
            this._setClockButton.Click += (sender, e) => clock.SaveStruct();
            this.Load += (sender, e) => uioRam.LoadStructCycle(TimeSpan.FromSeconds(1));
            this.FormClosed += (sender, e) => uioRam.RemoveStructQueries();
        }

        #region IFormView Members

        public Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => typeof(KlInOutForm);

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.measuring.ToBitmap();

        public string NodeName => "Входы и выходы";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

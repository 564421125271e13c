using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;
using SYREDOR.Kl.Structures;
using SYREDOR.Kl.Structures.IntermediateStructures;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Запросы к модулям блока КЛ и МЛК: количество запросов и их список, чтение и запись
    /// </summary>
    public class KlQueriesForm : Form, IFormView
    {
        private readonly PropertyGrid _countGrid = new PropertyGrid { Dock = DockStyle.Top, Height = 70, ToolbarVisible = false, HelpVisible = false };
        private readonly PropertyGrid _requestGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
        private readonly Button _readButton = new Button { Text = "Прочитать", AutoSize = true };
        private readonly Button _writeButton = new Button { Text = "Записать", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public KlQueriesForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(420, 460);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this._readButton, this._writeButton, this._status });
            this.Controls.Add(this._requestGrid);
            this.Controls.Add(this._countGrid);
            this.Controls.Add(buttons);
        }

        /// <summary>
        /// device - KlDevice или MLK: сущности берутся по именам их свойств
        /// </summary>
        public KlQueriesForm(Device device) : this()
        {
            dynamic view = device;
            MemoryEntity<QueryCount> queryCount = view.QueryCount;
            MemoryEntity<MemConfigRequest> configRequest = view.ConfigRequest;
            this._countGrid.SelectedObject = queryCount.Value;
            this._requestGrid.SelectedObject = configRequest.Value;
            FormBinding.Bind(this, queryCount, this._status, () => this._countGrid.Refresh());
            FormBinding.Bind(this, configRequest, this._status, () =>
            {
                this._requestGrid.Refresh();
                this._requestGrid.ExpandAllGridItems();
            });
            this._readButton.Click += (sender, e) =>
            {
                queryCount.LoadStruct();
                configRequest.LoadStruct();
            };
            this._writeButton.Click += (sender, e) =>
            {
                queryCount.SaveStruct();
                configRequest.SaveStruct();
            };
        }

        #region IFormView Members

        public Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => typeof(KlQueriesForm);

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.serial;

        public string NodeName => "Запросы к модулям";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

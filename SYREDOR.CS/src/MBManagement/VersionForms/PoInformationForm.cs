using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Interfaces;

namespace SYREDOR.CS.MBManagement.VersionForms
{
    /// <summary>
    /// Информация о ПО ТЦС100 (версии 8.1.00 и выше): версия, прочитанная при подключении
    /// </summary>
    public class PoInformationForm : Form, IFormView
    {
        private readonly PropertyGrid _grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

        public PoInformationForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(360, 200);
            this.Controls.Add(this._grid);
        }

        public PoInformationForm(CS device) : this()
        {
            this._grid.SelectedObject = device.Version.Value;
        }

        #region IFormView Members

        public Type FormDevice => typeof(CS);

        public bool Multishow => false;

        public Type ClassType => typeof(PoInformationForm);

        public bool ForceShow => false;

        public Image NodeImage => SYREDOR.Framework.Properties.Resources.information_icon.ToBitmap();

        public string NodeName => "Информация о ПО";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

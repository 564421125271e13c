using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Выбор версии устройства из списка версий, которые знает его модуль.
    /// </summary>
    public class ChooseVersion : Form
    {
        private readonly ComboBox _versionComboBox = new ComboBox { Name = "_versionComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 32), Width = 240 };
        private readonly Button _okButton = new Button { Name = "_okButton", Text = "ОК", DialogResult = DialogResult.OK, Location = new Point(96, 66) };
        private readonly Button _cancelButton = new Button { Name = "_cancelButton", Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(177, 66) };

        public ChooseVersion(List<string> versions, string nodeName)
        {
            this.Text = "Выбор версии " + nodeName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = this.MinimizeBox = this.ShowInTaskbar = false;
            this.ClientSize = new Size(264, 100);
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this._versionComboBox.Items.AddRange(versions.ToArray());
            if (versions.Count != 0)
            {
                this._versionComboBox.SelectedIndex = 0;
            }
            this.Controls.AddRange(new Control[]
            {
                new Label { Text = "Версия устройства", Location = new Point(12, 12), AutoSize = true },
                this._versionComboBox, this._okButton, this._cancelButton
            });
        }

        /// <summary>
        /// Выбранная версия
        /// </summary>
        public string Vers
        {
            get { return this._versionComboBox.Text; }
        }
    }
}

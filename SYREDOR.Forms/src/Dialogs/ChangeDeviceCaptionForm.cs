using System.Drawing;
using System.Windows.Forms;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Ввод подписи устройства, показываемой в дереве проекта.
    /// </summary>
    public class ChangeDeviceCaptionForm : Form
    {
        private readonly TextBox _captionTextBox = new TextBox { Name = "_captionTextBox", Location = new Point(12, 32), Width = 280 };
        private readonly Button _okButton = new Button { Name = "_okButton", Text = "ОК", DialogResult = DialogResult.OK, Location = new Point(136, 66) };
        private readonly Button _cancelButton = new Button { Name = "_cancelButton", Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(217, 66) };

        public ChangeDeviceCaptionForm(string caption)
        {
            this.Text = "Подпись устройства";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = this.MinimizeBox = this.ShowInTaskbar = false;
            this.ClientSize = new Size(304, 100);
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this._captionTextBox.Text = caption;
            this.Controls.AddRange(new Control[]
            {
                new Label { Text = "Подпись", Location = new Point(12, 12), AutoSize = true },
                this._captionTextBox, this._okButton, this._cancelButton
            });
        }

        public string Caption
        {
            get { return this._captionTextBox.Text; }
        }
    }
}

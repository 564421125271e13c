using System;
using System.Windows.Forms;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Ввод пароля устройства (4 символа).
    /// </summary>
    public class PasswordForm : Form
    {
        private const int PASSWORD_LENGTH = 4;

        private Label _passwordLabel;
        private TextBox _passwordTextBox;
        private Button _okButton;
        private Button _cancelButton;

        public PasswordForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Введённый пароль.
        /// </summary>
        public string Password { get; private set; }

        private void _okButton_Click(object sender, EventArgs e)
        {
            if (this._passwordTextBox.Text.Length != PASSWORD_LENGTH)
            {
                MessageBox.Show("Пароль должен состоять из 4 символов", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.Password = this._passwordTextBox.Text;
            this._passwordTextBox.Clear();
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this._passwordLabel = new Label();
            this._passwordTextBox = new TextBox();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();
            // 
            // _passwordLabel
            // 
            this._passwordLabel.AutoSize = true;
            this._passwordLabel.Location = new System.Drawing.Point(12, 15);
            this._passwordLabel.Name = "_passwordLabel";
            this._passwordLabel.Text = "Пароль:";
            // 
            // _passwordTextBox
            // 
            this._passwordTextBox.Location = new System.Drawing.Point(70, 12);
            this._passwordTextBox.MaxLength = PASSWORD_LENGTH;
            this._passwordTextBox.Name = "_passwordTextBox";
            this._passwordTextBox.PasswordChar = '*';
            this._passwordTextBox.Size = new System.Drawing.Size(120, 20);
            // 
            // _okButton
            // 
            this._okButton.Location = new System.Drawing.Point(12, 44);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(85, 25);
            this._okButton.Text = "OK";
            this._okButton.Click += new EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(105, 44);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(85, 25);
            this._cancelButton.Text = "Отмена";
            // 
            // PasswordForm
            // 
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(204, 80);
            this.Controls.Add(this._passwordLabel);
            this.Controls.Add(this._passwordTextBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Введите пароль";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

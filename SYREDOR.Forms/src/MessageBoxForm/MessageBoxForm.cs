using System;
using System.Windows.Forms;

namespace SYREDOR.Forms.MessageBoxForm
{
    /// <summary>
    /// Окно ожидания длительной операции: текст, полоса прогресса и кнопка OK, которая
    /// становится доступной, когда показан результат. Окно не уничтожается при закрытии и
    /// используется повторно.
    /// </summary>
    public class MessageBoxForm : Form
    {
        private Label _messageLabel;
        private ProgressBar _progressBar;
        private Button _okButton;

        public MessageBoxForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Заголовок окна.
        /// </summary>
        public string Caption
        {
            set { this.Text = value; }
        }

        /// <summary>
        /// Видимость кнопки OK.
        /// </summary>
        public bool OkBtnVisibility
        {
            set { this._okButton.Visible = value; }
        }

        public void SetProgressBarStyle(ProgressBarStyle style)
        {
            this._progressBar.Style = style;
        }

        /// <summary>
        /// Показывает текст ожидания модально; окно закрывается кнопкой OK после ShowResultMessage.
        /// </summary>
        public DialogResult ShowDialog(string message)
        {
            this.SetWaitState(message);
            if (this.Visible)
            {
                this.Hide();
            }
            return this.ShowDialog();
        }

        /// <summary>
        /// Показывает текст ожидания немодально.
        /// </summary>
        public void ShowMessage(string message)
        {
            this.SetWaitState(message);
            if (!this.Visible)
            {
                this.Show();
            }
        }

        /// <summary>
        /// Показывает результат операции и открывает кнопку OK.
        /// </summary>
        public void ShowResultMessage(string message)
        {
            this._messageLabel.Text = message;
            this._progressBar.Visible = false;
            this._okButton.Visible = true;
            if (!this.Visible)
            {
                this.Show();
            }
        }

        private void SetWaitState(string message)
        {
            this._messageLabel.Text = message;
            this._progressBar.Visible = true;
            this._okButton.Visible = false;
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            if (!this.Modal)
            {
                this.Hide();
            }
        }

        private void MessageBoxForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void InitializeComponent()
        {
            this._messageLabel = new Label();
            this._progressBar = new ProgressBar();
            this._okButton = new Button();
            this.SuspendLayout();
            // 
            // _messageLabel
            // 
            this._messageLabel.Location = new System.Drawing.Point(12, 9);
            this._messageLabel.Name = "_messageLabel";
            this._messageLabel.Size = new System.Drawing.Size(320, 40);
            // 
            // _progressBar
            // 
            this._progressBar.Location = new System.Drawing.Point(12, 55);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(320, 20);
            this._progressBar.Style = ProgressBarStyle.Marquee;
            // 
            // _okButton
            // 
            this._okButton.Location = new System.Drawing.Point(132, 84);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(80, 25);
            this._okButton.Text = "OK";
            this._okButton.Click += new EventHandler(this._okButton_Click);
            // 
            // MessageBoxForm
            // 
            this.ClientSize = new System.Drawing.Size(344, 118);
            this.Controls.Add(this._messageLabel);
            this.Controls.Add(this._progressBar);
            this.Controls.Add(this._okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Сообщение";
            this.FormClosing += new FormClosingEventHandler(this.MessageBoxForm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}

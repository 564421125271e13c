using System;
using System.Windows.Forms;

namespace SYREDOR.Forms
{
    using System.ComponentModel;

    public class InfoForm : Form
    {
        #region Конструктор

        private IContainer components = null;

        #endregion

        private const string BASIC_RSMESSAGE = "Функционал ограничен при подключении через RS-485. Запись и чтение списков подписей сигналов невозможны.";
        private const string PROG_RSMESSAGE = "Запись и чтение логики не поддерживаются по интерфейсу RS-485";
        private const string JOURNAL_RSMESSAGE = "Функционал ограничен при подключении через RS-485. Чтение списков подписей сигналов невозможны.";
        private const string TCP_MESSAGE = "Функционал ограничен при подключении через TCP. Чтение списков подписей сигналов невозможны.";
        private readonly string _message;

        #region Обработчики событий

        private void okButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InfoForm_Shown(object sender, EventArgs e)
        {
            this._messageLabel.Text = this._message;
        }

        #endregion

        #region Конструктор

        public InfoForm(Message message)
        {
            this.InitializeComponent();
            switch (message)
            {
                case Message.Programming:
                    this._message = PROG_RSMESSAGE;
                    break;
                case Message.Journal:
                    this._message = JOURNAL_RSMESSAGE;
                    break;
                case Message.Osc:
                    this._message = JOURNAL_RSMESSAGE;
                    break;
                case Message.Tcp:
                    this._message = TCP_MESSAGE;
                    break;
                default:
                    this._message = BASIC_RSMESSAGE;
                    break;
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Процедура построения формы

        

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InfoForm));
            this._okButton = new Button();
            this.panel1 = new Panel();
            this._messageLabel = new Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            this._okButton.Anchor = AnchorStyles.None;
            this._okButton.Location = new System.Drawing.Point(160, 84);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(86, 23);
            this._okButton.TabIndex = 0;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this._messageLabel);
            this.panel1.Location = new System.Drawing.Point(-1, -2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(407, 80);
            this.panel1.TabIndex = 1;
            // 
            // _messageLabel
            // 
            this._messageLabel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this._messageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._messageLabel.Location = new System.Drawing.Point(23, 11);
            this._messageLabel.Name = "_messageLabel";
            this._messageLabel.Size = new System.Drawing.Size(359, 69);
            this._messageLabel.TabIndex = 1;
            this._messageLabel.Text = "label";
            this._messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // InfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(404, 119);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._okButton);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoForm";
            this.RightToLeft = RightToLeft.No;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Внимание";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.InfoForm_Shown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        
        #region Поля
        
        private Button _okButton;
        private Panel panel1;
        private Label _messageLabel;

        #endregion
    }

    #region Перечисления

    public enum Message
    {
        Basic,
        Programming,
        Journal,
        Osc,
        Tcp
    }

    #endregion

}

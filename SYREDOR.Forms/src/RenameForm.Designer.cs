namespace SYREDOR.Forms
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class RenameForm : Form
    {
        #region Конструктор

        private IContainer components = null;

        #endregion

        #region Обработчики событий
        private bool CheckSpecialSymbols()
        {
            string[] specSymbol =
            {
                "<", "+", "%", ">", "!" , ")", "`", "&", "*", "|", "?", "“", "/", ":","\\", " ","@"
            };
            foreach (string s in specSymbol)
            {
                if (this._newNameTextBox.Text.Contains(s))
                {
                    MessageBox.Show("Новое имя файла содержит недопустимые символы", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            return true;
        }

        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void _saveButton_Click(object sender, System.EventArgs e)
        {
            if (this.CheckSpecialSymbols())
            {
                if (!string.IsNullOrEmpty(this._newNameTextBox.Text))
                {
                    this.NewName = this._newNameTextBox.Text;
                    this.DialogResult = DialogResult.OK;
                    this.Hide();
                }
                else
                {
                    MessageBox.Show("Новое имя пустое", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

            }
        }
        #endregion Обработчики событий

        #region Конструктор
        public RenameForm(string name)
        {
            this.InitializeComponent();
            this._oldName.Text = name;
        }
        #endregion Конструктор
        public string NewName { get; set; }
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
            this.label1 = new Label();
            this._oldName = new Label();
            this.label3 = new Label();
            this._newNameTextBox = new TextBox();
            this._saveButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Старое имя:";
            // 
            // _oldName
            // 
            this._oldName.AutoSize = true;
            this._oldName.Location = new System.Drawing.Point(78, 9);
            this._oldName.Name = "_oldName";
            this._oldName.Size = new System.Drawing.Size(13, 13);
            this._oldName.TabIndex = 1;
            this._oldName.Text = "_";
            this._oldName.Click += new System.EventHandler(this._oldName_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Новое имя:";
            // 
            // _newNameTextBox
            // 
            this._newNameTextBox.Location = new System.Drawing.Point(78, 37);
            this._newNameTextBox.Name = "_newNameTextBox";
            this._newNameTextBox.Size = new System.Drawing.Size(186, 20);
            this._newNameTextBox.TabIndex = 3;
            // 
            // _saveButton
            // 
            this._saveButton.Location = new System.Drawing.Point(6, 63);
            this._saveButton.Name = "_saveButton";
            this._saveButton.Size = new System.Drawing.Size(126, 23);
            this._saveButton.TabIndex = 4;
            this._saveButton.Text = "Сохранить";
            this._saveButton.UseVisualStyleBackColor = true;
            this._saveButton.Click += new System.EventHandler(this._saveButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.Location = new System.Drawing.Point(138, 63);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(126, 23);
            this._cancelButton.TabIndex = 5;
            this._cancelButton.Text = "Отмена";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // RenameForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(270, 91);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._saveButton);
            this.Controls.Add(this._newNameTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._oldName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "RenameForm";
            this.Text = "Переименование";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Поля
        
        private Label label1;
        private Label _oldName;
        private Label label3;
        private TextBox _newNameTextBox;
        private Button _saveButton;
        private Button _cancelButton;

        #endregion

        private void _oldName_Click(object sender, EventArgs e)
        {
            this._newNameTextBox.Text = this._oldName.Text;
        }
    }
}

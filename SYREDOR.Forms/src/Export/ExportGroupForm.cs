using System;
using System.Windows.Forms;

namespace SYREDOR.Forms.Export
{
    /// <summary>
    /// Выбор одной группы уставок (1..6) для экспорта; у каждой группы своя схема (HtmlExport.ExportGroupMain).
    /// </summary>
    public class ExportGroupForm : Form
    {
        private ComboBox _groupComboBox;
        private Button _okButton;
        private Button _cancelButton;

        public ExportGroupForm()
        {
            this.InitializeComponent();
            for (int i = 1; i <= 6; i++)
            {
                this._groupComboBox.Items.Add("Группа " + i);
            }
            this._groupComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Выбранная группа.
        /// </summary>
        public ExportStruct SelectedGroup
        {
            get { return ExportStruct.GROUP1 + this._groupComboBox.SelectedIndex; }
            set { this._groupComboBox.SelectedIndex = value - ExportStruct.GROUP1; }
        }

        private void InitializeComponent()
        {
            this._groupComboBox = new ComboBox();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();
            // 
            // _groupComboBox
            // 
            this._groupComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._groupComboBox.Location = new System.Drawing.Point(12, 12);
            this._groupComboBox.Name = "_groupComboBox";
            this._groupComboBox.Size = new System.Drawing.Size(238, 21);
            // 
            // _okButton
            // 
            this._okButton.DialogResult = DialogResult.OK;
            this._okButton.Location = new System.Drawing.Point(12, 44);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(110, 27);
            this._okButton.Text = "Экспорт";
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(140, 44);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(110, 27);
            this._cancelButton.Text = "Отмена";
            // 
            // ExportGroupForm
            // 
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(264, 82);
            this.Controls.Add(this._groupComboBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportGroupForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Экспорт группы уставок";
            this.ResumeLayout(false);
        }
    }
}

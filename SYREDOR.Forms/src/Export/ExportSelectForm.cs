using System;
using System.Windows.Forms;

namespace SYREDOR.Forms.Export
{
    /// <summary>
    /// Выбор групп уставок для экспорта. Предлагаются группы, для которых вызывающий код передаёт схему
    /// (HtmlExport.Export: основная и основная с резервной).
    /// </summary>
    public class ExportSelectForm : Form
    {
        private RadioButton _mainRadioButton;
        private RadioButton _mainReserveRadioButton;
        private Button _okButton;
        private Button _cancelButton;

        public ExportSelectForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Выбранная группа.
        /// </summary>
        public ExportGroup Group
        {
            get { return this._mainReserveRadioButton.Checked ? ExportGroup.MAIN_RESERVE : ExportGroup.MAIN; }
            set
            {
                this._mainRadioButton.Checked = value == ExportGroup.MAIN;
                this._mainReserveRadioButton.Checked = value == ExportGroup.MAIN_RESERVE;
            }
        }

        private void InitializeComponent()
        {
            this._mainRadioButton = new RadioButton();
            this._mainReserveRadioButton = new RadioButton();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();
            // 
            // _mainRadioButton
            // 
            this._mainRadioButton.AutoSize = true;
            this._mainRadioButton.Checked = true;
            this._mainRadioButton.Location = new System.Drawing.Point(12, 12);
            this._mainRadioButton.Name = "_mainRadioButton";
            this._mainRadioButton.Text = "Основная группа уставок";
            // 
            // _mainReserveRadioButton
            // 
            this._mainReserveRadioButton.AutoSize = true;
            this._mainReserveRadioButton.Location = new System.Drawing.Point(12, 38);
            this._mainReserveRadioButton.Name = "_mainReserveRadioButton";
            this._mainReserveRadioButton.Text = "Основная и резервная группы уставок";
            // 
            // _okButton
            // 
            this._okButton.DialogResult = DialogResult.OK;
            this._okButton.Location = new System.Drawing.Point(12, 70);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(110, 27);
            this._okButton.Text = "Экспорт";
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(140, 70);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(110, 27);
            this._cancelButton.Text = "Отмена";
            // 
            // ExportSelectForm
            // 
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(264, 108);
            this.Controls.Add(this._mainRadioButton);
            this.Controls.Add(this._mainReserveRadioButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportSelectForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Экспорт уставок";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

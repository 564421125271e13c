using System.Windows.Forms;

namespace SYREDOR.Forms
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Drawing.Text;

    public class IndicatorsListPrintForm : Form
    {
        #region Поля

        private int _sizeIndicators;
        private int _textLenth = 19;
        private System.Collections.Generic.List<string> indicators;

        #endregion

        public string DeviceName { get; set; }

        #region Конструктор

        public IndicatorsListPrintForm(string deviceName)
        {
            this.InitializeComponent();
            this.DeviceName = deviceName;
            using (InstalledFontCollection fonts = new InstalledFontCollection())
            {
                foreach (FontFamily family in fonts.Families)
                {
                    this._fontComboBox.Items.Add(family.Name);
                }
            }
            for (int size = 5; size <= 20; size++)
            {
                this._fontSizeComboBox.Items.Add(size.ToString());
            }
            this._fontComboBox.Text = "Times New Roman";
            this._fontSizeComboBox.Text = "14";
            this._boldFontCheckBox.Checked = false;
            this._italicFontCheckBox.Checked = false;
        }

        #endregion

        #region Обработчики событий

        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void _printButton_Click(object sender, System.EventArgs e)
        {
            int fontSize;
            if (!int.TryParse(this._fontSizeComboBox.Text, out fontSize) || fontSize <= 0)
            {
                MessageBox.Show("Неверный размер шрифта");
                return;
            }
            this.indicators = new System.Collections.Generic.List<string>();
            for (int i = 0; i < _indicatorsGridView.Rows.Count; i++)
            {
                this.indicators.Add(this._indicatorsGridView.Rows[i].Cells[1].Value.ToString());
            }
            this.printDocument.DefaultPageSettings.Landscape = false;
            this.printDocument.PrintPage += this.PrintPageHandler;

            this.printPreviewDialog.Document = this.printDocument;
            ToolStripButton button = new ToolStripButton();
            button.Image = Properties.Resources.print;
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.ImageTransparentColor = Color.Magenta;
            button.Click += this.SelectPrinterAfterPreview;
            // The .NET preview dialog has its tool strip at Controls[1]; Mono's has a ToolBar, which keeps its own print button.
            if (this.printPreviewDialog.Controls[1] is ToolStrip toolStrip)
            {
                toolStrip.Items.RemoveAt(0);
                toolStrip.Items.Insert(0, button);
            }

            this.printPreviewDialog.ShowDialog();
        }

        private void SelectPrinterAfterPreview(object sender, System.EventArgs e)
        {
            if (this.printDialog.ShowDialog() == DialogResult.OK)
            {
                this.printDocument.PrinterSettings = this.printDialog.PrinterSettings;
                this.printDocument.DocumentName = "Список имен индикаторов";
                this.printDocument.Print();
            }
        }

        private void PrintPageHandler(object sender, PrintPageEventArgs e)
        {
            Image background = Properties.Resources.FaceSideSampleBig;
            FontStyle fontStyle = FontStyle.Regular;
            if (this._boldFontCheckBox.Checked) fontStyle = FontStyle.Bold;
            if (this._italicFontCheckBox.Checked) fontStyle = FontStyle.Italic;
            if (this._boldFontCheckBox.Checked && this._italicFontCheckBox.Checked) fontStyle = FontStyle.Bold | FontStyle.Italic;
            if (this.DeviceName == "Mr5" || this.DeviceName == "MR5")
            {
                background = Properties.Resources.FaceSideSampleMr5;
            }
            e.Graphics.DrawImage(background, new Point(0, -20));
            if (this._sizeIndicators == 12)
            {
                for (int j = 0; j < this.indicators.Count; j++)
                {
                    e.Graphics.DrawString(indicators[j], new Font(this._fontComboBox.Text
                        , int.Parse(this._fontSizeComboBox.Text), fontStyle), Brushes.Black, 0, 507 + 49 * j);
                }
            }
            if (this._sizeIndicators == 8)
            {
                for (int j = 0; j < this.indicators.Count; j++)
                {
                    e.Graphics.DrawString(indicators[j], new Font(this._fontComboBox.Text
                        , int.Parse(this._fontSizeComboBox.Text), fontStyle), Brushes.Black, 0, 715 + 49 * j);
                }
            }
        }

        private void IndicatorsListPrintForm_Load(object sender, System.EventArgs e)
        {
            this._sizeIndicators = 12;
            if (this.DeviceName == "Mr5" || this.DeviceName == "MR5")
            {
                this._sizeIndicators = 8;
                this.Size = new Size(300, 350);
                this._indicatorsGridView.Size = new Size(260, 199);
                this._fontLabel.Location = new Point(12, 220);
                this._fontSizeLabel.Location = new Point(12, 245);
                this._boldFontCheckBox.Location = new Point(116, 245);
                this._italicFontCheckBox.Location = new Point(191, 245);
                this._fontComboBox.Location = new Point(64, 216);
                this._fontSizeComboBox.Location = new Point(64, 243);
                this._cancelButton.Location = new Point(10, 275);
                this._printButton.Location = new Point(175, 275);
            }
            this.CreateTable(this._sizeIndicators);
        }

        #endregion

        #region Методы

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private void CreateTable(int size)
        {
            this._indicatorsGridView.Rows.Clear();
            for (int i = 0; i < size; i++)
            {
                this._indicatorsGridView.Rows.Add(new object[] { i + 1, "" });
                ((DataGridViewTextBoxColumn)this._indicatorsGridView.Columns[1]).MaxInputLength = this._textLenth;
            }
        }

        private void _fontSizeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            switch (int.Parse(_fontSizeComboBox.Text))
            {
                case 5:     case 6:  case 7:
                    this._textLenth = 43;
                    this._indicatorsGridView.Width = 310;
                    break;
                case 8:
                    this._textLenth = 36;
                    this._indicatorsGridView.Width = 280;
                    break;
                case 9:
                    this._textLenth = 34;
                    this._indicatorsGridView.Width = 270;
                    break;
                case 10:
                    this._textLenth = 30;
                    this._indicatorsGridView.Width = 245;
                    break;
                case 11:
                    this._textLenth = 26;
                    this._indicatorsGridView.Width = 220;
                    break;
                case 12:
                    this._textLenth = 25;
                    this._indicatorsGridView.Width = 215;
                    break;
                case 13:
                    this._textLenth = 22;
                    this._indicatorsGridView.Width = 200;
                    break;
                case 14:
                    this._textLenth = 20;
                    this._indicatorsGridView.Width = 188;
                    break;
                case 15:
                    this._textLenth = 19;
                    this._indicatorsGridView.Width = 185;
                    break;
                case 16:
                    this._textLenth = 18;
                    this._indicatorsGridView.Width = 182;
                    break;
                case 17:
                    this._textLenth = 17;
                    this._indicatorsGridView.Width = 179;
                    break;
                case 18:
                    this._textLenth = 16;
                    this._indicatorsGridView.Width = 176;
                    break;
                case 19:
                    this._textLenth = 15;
                    this._indicatorsGridView.Width = 173;
                    break;
                case 20:
                    this._textLenth = 14;
                    this._indicatorsGridView.Width = 170;
                    break;
            }
            this._indicatorsGridView.Location = new Point((335 - _indicatorsGridView.Width)/2, _indicatorsGridView.Location.Y);
            for (int i = 0; i < this._indicatorsGridView.Rows.Count; i++)
            {
                this._indicatorsGridView.Rows[i].Cells[1].Value = this.NameCheck((string) this._indicatorsGridView.Rows[i].Cells[1].Value);
                ((DataGridViewTextBoxColumn)this._indicatorsGridView.Columns[1]).MaxInputLength = this._textLenth;
            }
            this._textLengthLabel.Text = this._textLenth.ToString();
        }

        private string NameCheck(string name)
        {
            if (name.Length > this._textLenth) return name.Substring(0, this._textLenth);
            return name;
        }

        #region Конструктор

        private IContainer components = null;

        #endregion

        #region Процедура построения формы

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IndicatorsListPrintForm));
            this._indicatorsGridView = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.indicatorsName = new DataGridViewTextBoxColumn();
            this._cancelButton = new Button();
            this._printButton = new Button();
            this.printDialog = new PrintDialog();
            this.printDocument = new PrintDocument();
            this.printPreviewDialog = new PrintPreviewDialog();
            this._fontComboBox = new ComboBox();
            this._fontLabel = new Label();
            this._fontSizeLabel = new Label();
            this._fontSizeComboBox = new ComboBox();
            this._boldFontCheckBox = new CheckBox();
            this._italicFontCheckBox = new CheckBox();
            this.groupBox1 = new GroupBox();
            this._textLengthLabel = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            ((ISupportInitialize)(this._indicatorsGridView)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _indicatorsGridView
            // 
            this._indicatorsGridView.AllowUserToAddRows = false;
            this._indicatorsGridView.AllowUserToDeleteRows = false;
            this._indicatorsGridView.AllowUserToResizeColumns = false;
            this._indicatorsGridView.AllowUserToResizeRows = false;
            this._indicatorsGridView.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this._indicatorsGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._indicatorsGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.Column1,
            this.indicatorsName});
            this._indicatorsGridView.Location = new System.Drawing.Point(12, 12);
            this._indicatorsGridView.MultiSelect = false;
            this._indicatorsGridView.Name = "_indicatorsGridView";
            this._indicatorsGridView.RowHeadersVisible = false;
            this._indicatorsGridView.Size = new Size(310, 287);
            this._indicatorsGridView.TabIndex = 0;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "№";
            this.Column1.Name = "Column1";
            this.Column1.Resizable = DataGridViewTriState.False;
            this.Column1.Width = 30;
            // 
            // indicatorsName
            // 
            this.indicatorsName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.indicatorsName.HeaderText = "Название индикатора";
            this.indicatorsName.MaxInputLength = 30;
            this.indicatorsName.MinimumWidth = 20;
            this.indicatorsName.Name = "indicatorsName";
            this.indicatorsName.Resizable = DataGridViewTriState.False;
            this.indicatorsName.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this._cancelButton.AutoSize = true;
            this._cancelButton.Location = new System.Drawing.Point(12, 407);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new Size(120, 23);
            this._cancelButton.TabIndex = 31;
            this._cancelButton.Text = "Отмена";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _printButton
            // 
            this._printButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this._printButton.AutoSize = true;
            this._printButton.Location = new System.Drawing.Point(202, 407);
            this._printButton.Name = "_printButton";
            this._printButton.Size = new Size(120, 23);
            this._printButton.TabIndex = 32;
            this._printButton.Text = "Печать";
            this._printButton.UseVisualStyleBackColor = true;
            this._printButton.Click += new System.EventHandler(this._printButton_Click);
            // 
            // printDialog
            // 
            this.printDialog.UseEXDialog = true;
            // 
            // printPreviewDialog
            // 
            this.printPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog.Enabled = true;
            this.printPreviewDialog.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog.Icon")));
            this.printPreviewDialog.Name = "printPreviewDialog";
            this.printPreviewDialog.Visible = false;
            // 
            // _fontComboBox
            // 
            this._fontComboBox.FormattingEnabled = true;
            this._fontComboBox.Location = new System.Drawing.Point(55, 19);
            this._fontComboBox.Name = "_fontComboBox";
            this._fontComboBox.Size = new System.Drawing.Size(245, 21);
            this._fontComboBox.TabIndex = 33;
            // 
            // _fontLabel
            // 
            this._fontLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this._fontLabel.AutoSize = true;
            this._fontLabel.Location = new System.Drawing.Point(4, 22);
            this._fontLabel.Name = "_fontLabel";
            this._fontLabel.Size = new Size(41, 13);
            this._fontLabel.TabIndex = 34;
            this._fontLabel.Text = "Шрифт";
            // 
            // _fontSizeLabel
            // 
            this._fontSizeLabel.AutoSize = true;
            this._fontSizeLabel.Location = new System.Drawing.Point(4, 49);
            this._fontSizeLabel.Name = "_fontSizeLabel";
            this._fontSizeLabel.Size = new Size(46, 13);
            this._fontSizeLabel.TabIndex = 35;
            this._fontSizeLabel.Text = "Размер";
            // 
            // _fontSizeComboBox
            // 
            this._fontSizeComboBox.FormattingEnabled = true;
            this._fontSizeComboBox.Location = new System.Drawing.Point(55, 46);
            this._fontSizeComboBox.Name = "_fontSizeComboBox";
            this._fontSizeComboBox.Size = new System.Drawing.Size(35, 21);
            this._fontSizeComboBox.TabIndex = 36;
            this._fontSizeComboBox.SelectedIndexChanged += new System.EventHandler(this._fontSizeComboBox_SelectedIndexChanged);
            // 
            // _boldFontCheckBox
            // 
            this._boldFontCheckBox.AutoSize = true;
            this._boldFontCheckBox.Location = new System.Drawing.Point(105, 48);
            this._boldFontCheckBox.Name = "_boldFontCheckBox";
            this._boldFontCheckBox.Size = new Size(69, 17);
            this._boldFontCheckBox.TabIndex = 37;
            this._boldFontCheckBox.Text = "Жирный";
            this._boldFontCheckBox.UseVisualStyleBackColor = true;
            // 
            // _italicFontCheckBox
            // 
            this._italicFontCheckBox.AutoSize = true;
            this._italicFontCheckBox.Location = new System.Drawing.Point(180, 48);
            this._italicFontCheckBox.Name = "_italicFontCheckBox";
            this._italicFontCheckBox.Size = new Size(82, 17);
            this._italicFontCheckBox.TabIndex = 38;
            this._italicFontCheckBox.Text = "Курсивный";
            this._italicFontCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._textLengthLabel);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._fontComboBox);
            this.groupBox1.Controls.Add(this._italicFontCheckBox);
            this.groupBox1.Controls.Add(this._boldFontCheckBox);
            this.groupBox1.Controls.Add(this._fontSizeComboBox);
            this.groupBox1.Controls.Add(this._fontLabel);
            this.groupBox1.Controls.Add(this._fontSizeLabel);
            this.groupBox1.Location = new System.Drawing.Point(12, 305);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(310, 96);
            this.groupBox1.TabIndex = 39;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Форматирование таблицы";
            // 
            // _textLengthLabel
            // 
            this._textLengthLabel.AutoSize = true;
            this._textLengthLabel.Location = new System.Drawing.Point(127, 73);
            this._textLengthLabel.Name = "_textLengthLabel";
            this._textLengthLabel.Size = new Size(13, 13);
            this._textLengthLabel.TabIndex = 41;
            this._textLengthLabel.Text = "0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(152, 73);
            this.label2.Name = "label2";
            this.label2.Size = new Size(43, 13);
            this.label2.TabIndex = 40;
            this.label2.Text = "знаков";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 73);
            this.label1.Name = "label1";
            this.label1.Size = new Size(115, 13);
            this.label1.TabIndex = 39;
            this.label1.Text = "Длина одной записи:";
            // 
            // IndicatorsListPrintForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(336, 438);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._indicatorsGridView);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._printButton);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IndicatorsListPrintForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Введите имена индикаторов";
            this.Load += new System.EventHandler(this.IndicatorsListPrintForm_Load);
            ((ISupportInitialize)(this._indicatorsGridView)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        #region Поля

        private DataGridView _indicatorsGridView;
        private Button _cancelButton;
        private Button _printButton;
        private PrintDialog printDialog;
        private PrintDocument printDocument;
        private PrintPreviewDialog printPreviewDialog;
        private ComboBox _fontComboBox;
        private Label _fontLabel;
        private Label _fontSizeLabel;
        private ComboBox _fontSizeComboBox;
        private CheckBox _boldFontCheckBox;
        private CheckBox _italicFontCheckBox;
        private GroupBox groupBox1;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn indicatorsName;
        private Label _textLengthLabel;
        private Label label2;
        private Label label1;
        #endregion
    }
}

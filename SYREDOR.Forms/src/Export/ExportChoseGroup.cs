/*
 * Dialog that lets the user choose which of six groups to export and returns the choice as a
 * six-element bool array in ExportGroups. "Export all" sets every flag, while "Export" copies the
 * checkbox states in order and rejects an empty selection. Both of these close the dialog with
 * DialogResult OK. Cancel clears the checkbox list and hides the form without setting
 * ExportGroups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace SYREDOR.Forms.Export
{
    public class ExportChoseGroup : Form
    {
        List<CheckBox> _checkedListBox;
        private GroupBox groupBox1;
        private CheckBox _checkBox6;
        private CheckBox _checkBox5;
        private CheckBox _checkBox4;
        private CheckBox _checkBox3;
        private CheckBox _checkBox2;
        private CheckBox _checkBox1;
        private Button _exportAll;
        private Button _cancel;
        private Button _export;
        private IContainer components = null;

        public bool[] ExportGroups { get; private set; }

        public ExportChoseGroup()
        {
            this.InitializeComponent();
            // The list order decides which index of ExportGroups each box fills: _checkBox1 is
            // index 0 and _checkBox6 is index 5.
            this._checkedListBox = new List<CheckBox>() {_checkBox1, _checkBox2, _checkBox3, _checkBox4, _checkBox5, _checkBox6};

        }
        private void _exportAll_Click(object sender, EventArgs e)
        {
            ExportGroups = new[] { true, true, true, true, true, true };
            // Setting DialogResult on a modal form closes it, so the caller of ShowDialog receives
            // OK.
            this.DialogResult = DialogResult.OK;
        }

        private void _cancel_Click(object sender, EventArgs e)
        {
            this._checkedListBox.Clear();
            this.Hide();
        }

        private void _export_Click(object sender, EventArgs e)
        {
            // Six slots match the six boxes, and any slot the loop does not reach stays false.
            bool[] exportGroup = new bool[6];
            for (int i = 0; i < this._checkedListBox.Count; i++)
            {
                exportGroup[i] = this._checkedListBox[i].Checked;
            }

            // With nothing ticked, the warning is shown and the dialog stays open with
            // ExportGroups unchanged.
            if (exportGroup.All(s=> s==false))
            {
                MessageBox.Show("Выберите группы для экспорта", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.ExportGroups = exportGroup;
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this._checkBox6 = new CheckBox();
            this._checkBox5 = new CheckBox();
            this._checkBox4 = new CheckBox();
            this._checkBox3 = new CheckBox();
            this._checkBox2 = new CheckBox();
            this._checkBox1 = new CheckBox();
            this._exportAll = new Button();
            this._cancel = new Button();
            this._export = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._checkBox6);
            this.groupBox1.Controls.Add(this._checkBox5);
            this.groupBox1.Controls.Add(this._checkBox4);
            this.groupBox1.Controls.Add(this._checkBox3);
            this.groupBox1.Controls.Add(this._checkBox2);
            this.groupBox1.Controls.Add(this._checkBox1);
            this.groupBox1.Location = new System.Drawing.Point(4, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(206, 119);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // _checkBox6
            // 
            this._checkBox6.AutoSize = true;
            this._checkBox6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._checkBox6.Location = new System.Drawing.Point(106, 82);
            this._checkBox6.Name = "_checkBox6";
            this._checkBox6.Size = new System.Drawing.Size(76, 19);
            this._checkBox6.TabIndex = 7;
            this._checkBox6.Text = "Группа 6";
            this._checkBox6.UseVisualStyleBackColor = true;
            // 
            // _checkBox5
            // 
            this._checkBox5.AutoSize = true;
            this._checkBox5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._checkBox5.Location = new System.Drawing.Point(106, 48);
            this._checkBox5.Name = "_checkBox5";
            this._checkBox5.Size = new System.Drawing.Size(76, 19);
            this._checkBox5.TabIndex = 6;
            this._checkBox5.Text = "Группа 5";
            this._checkBox5.UseVisualStyleBackColor = true;
            // 
            // _checkBox4
            // 
            this._checkBox4.AutoSize = true;
            this._checkBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._checkBox4.Location = new System.Drawing.Point(106, 15);
            this._checkBox4.Name = "_checkBox4";
            this._checkBox4.Size = new System.Drawing.Size(76, 19);
            this._checkBox4.TabIndex = 5;
            this._checkBox4.Text = "Группа 4";
            this._checkBox4.UseVisualStyleBackColor = true;
            // 
            // _checkBox3
            // 
            this._checkBox3.AutoSize = true;
            this._checkBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._checkBox3.Location = new System.Drawing.Point(15, 82);
            this._checkBox3.Name = "_checkBox3";
            this._checkBox3.Size = new System.Drawing.Size(76, 19);
            this._checkBox3.TabIndex = 4;
            this._checkBox3.Text = "Группа 3";
            this._checkBox3.UseVisualStyleBackColor = true;
            // 
            // _checkBox2
            // 
            this._checkBox2.AutoSize = true;
            this._checkBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._checkBox2.Location = new System.Drawing.Point(15, 48);
            this._checkBox2.Name = "_checkBox2";
            this._checkBox2.Size = new System.Drawing.Size(76, 19);
            this._checkBox2.TabIndex = 3;
            this._checkBox2.Text = "Группа 2";
            this._checkBox2.UseVisualStyleBackColor = true;
            // 
            // _checkBox1
            // 
            this._checkBox1.AutoSize = true;
            this._checkBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._checkBox1.Location = new System.Drawing.Point(15, 15);
            this._checkBox1.Name = "_checkBox1";
            this._checkBox1.Size = new System.Drawing.Size(76, 19);
            this._checkBox1.TabIndex = 2;
            this._checkBox1.Text = "Группа 1";
            this._checkBox1.UseVisualStyleBackColor = true;
            // 
            // _exportAll
            // 
            this._exportAll.Location = new System.Drawing.Point(4, 127);
            this._exportAll.Name = "_exportAll";
            this._exportAll.Size = new System.Drawing.Size(206, 30);
            this._exportAll.TabIndex = 2;
            this._exportAll.Text = "Экспорт всех групп";
            this._exportAll.UseVisualStyleBackColor = true;
            this._exportAll.Click += new EventHandler(this._exportAll_Click);
            // 
            // _cancel
            // 
            this._cancel.Location = new System.Drawing.Point(4, 160);
            this._cancel.Name = "_cancel";
            this._cancel.Size = new System.Drawing.Size(100, 30);
            this._cancel.TabIndex = 3;
            this._cancel.Text = "Отмена";
            this._cancel.UseVisualStyleBackColor = true;
            this._cancel.Click += new EventHandler(this._cancel_Click);
            // 
            // _export
            // 
            this._export.Location = new System.Drawing.Point(110, 160);
            this._export.Name = "_export";
            this._export.Size = new System.Drawing.Size(100, 30);
            this._export.TabIndex = 4;
            this._export.Text = "Экспортировать";
            this._export.UseVisualStyleBackColor = true;
            this._export.Click += new EventHandler(this._export_Click);
            // 
            // ExportChoseGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(216, 194);
            this.Controls.Add(this._export);
            this.Controls.Add(this._cancel);
            this.Controls.Add(this._exportAll);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportChoseGroup";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Выбор группы";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

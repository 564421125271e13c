using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SYREDOR.Devices.Structures;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    /// <summary>
    /// Валидатор таблиц, строки которых - структуры T1 из контейнера T (одна структура на строку,
    /// строки нумеруются сквозь все таблицы). Столбец 0 - имя строки, столбец j - свойство j-1 структуры T1.
    /// </summary>
    /// <typeparam name="T">Контейнер строк</typeparam>
    /// <typeparam name="T1">Структура одной строки</typeparam>
    public class NewDgwValidatior<T, T1>
        where T : StructBase, IDgvRowsContainer<T1>, new()
        where T1 : StructBase
    {
        #region [Protected fields]
        protected ToolTip _toolTip;
        protected IColumnInfo[] _columnInfos;
        protected DataGridView[] _dgvM;
        protected int[] _rowsM;
        protected int _rows;
        protected T _currentStruct;
        protected SortedDictionary<int, PropertyInfo> _properties;
        #endregion [Protected fields]

        protected NewDgwValidatior()
        {
        }

        /// <summary>
        /// Описание столбца column таблицы (null, если такого столбца нет).
        /// </summary>
        protected IColumnInfo GetInfo(int row, int column)
        {
            if (column < 0 || column >= this._columnInfos.Length)
            {
                return null;
            }
            return this._columnInfos[column];
        }

        #region [Handlers]
        protected void _dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            var dgv = (DataGridView)sender;
            IColumnInfo info = this.GetInfo(e.RowIndex, e.ColumnIndex);
            if (info == null || info.ColumnType != ColumnsType.TEXT)
            {
                return;
            }
            this.MarkCell(dgv, dgv[e.ColumnIndex, e.RowIndex], info.Rule, Convert.ToString(e.FormattedValue));
        }

        protected void dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is DataGridViewTextBoxEditingControl)
            {
                // Один и тот же элемент редактирования используется повторно, поэтому подписка не дублируется.
                e.Control.KeyPress -= this.EditingControl_KeyPress;
                e.Control.KeyPress += this.EditingControl_KeyPress;
            }
            else if (e.Control is DataGridViewComboBoxEditingControl)
            {
                var combo = (DataGridViewComboBoxEditingControl)e.Control;
                if (combo.Items.Contains("XXXXX"))
                {
                    combo.EditingControlFormattedValue = combo.Items[0];
                    combo.Items.Remove("XXXXX");
                }
            }
        }

        private void EditingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            var edit = (DataGridViewTextBoxEditingControl)sender;
            DataGridView dgv = edit.EditingControlDataGridView;
            if (dgv == null || dgv.CurrentCell == null)
            {
                return;
            }
            IColumnInfo info = this.GetInfo(dgv.CurrentCell.RowIndex, dgv.CurrentCell.ColumnIndex);
            if (info == null || info.ColumnType != ColumnsType.TEXT)
            {
                return;
            }
            e.Handled = info.Rule.IsValidKey(e.KeyChar);
        }

        protected void _dgv_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            var dgv = (DataGridView)sender;
            IColumnInfo info = this.GetInfo(e.RowIndex, e.ColumnIndex);
            if (info == null || e.RowIndex < 0)
            {
                return;
            }
            if (info.ColumnType == ColumnsType.COMBO || info.ColumnType == ColumnsType.CONTROL_COMBO ||
                info.ColumnType == ColumnsType.DEPENDENT_COMBO)
            {
                dgv.BeginEdit(true);
                var comboBox = dgv.EditingControl as ComboBox;
                if (comboBox == null) return;
                comboBox.DroppedDown = true;
            }
            if (info.ColumnType == ColumnsType.COLOR)
            {
                DataGridViewCell cell = dgv[e.ColumnIndex, e.RowIndex];
                cell.Style.BackColor = cell.Style.BackColor == Color.Red ? Color.Green : Color.Red;
                cell.Style.SelectionBackColor = cell.Style.BackColor;
            }
        }

        /// <summary>
        /// Фиксирует выбор в комбо сразу, чтобы сработал CellValueChanged.
        /// </summary>
        protected void NewDgwValidatior_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            var dgv = (DataGridView)sender;
            if (dgv.IsCurrentCellDirty && dgv.CurrentCell is DataGridViewComboBoxCell)
            {
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
        #endregion [Handlers]

        /// <summary>
        /// Окончание редактирования ячейки: текст проверяется правилом столбца.
        /// </summary>
        protected void CellEditEnd(DataGridView sender, int column, int row, object value)
        {
            IColumnInfo info = this.GetInfo(row, column);
            if (info == null || info.ColumnType != ColumnsType.TEXT)
            {
                return;
            }
            this.MarkCell(sender, sender[column, row], info.Rule, Convert.ToString(value));
        }

        private void MarkCell(DataGridView dgv, DataGridViewCell cell, IValidatingRule rule, string text)
        {
            if (rule.IsValid(text))
            {
                cell.Style.BackColor = Color.White;
                cell.Style.SelectionBackColor = SystemColors.Highlight;
                this._toolTip?.Hide(dgv);
            }
            else
            {
                cell.Style.BackColor = Color.Red;
                cell.Style.SelectionBackColor = Color.Red;
                this._toolTip?.Show(rule.ErrorMessage, dgv);
            }
        }

        #region [Public members]
        public T Get()
        {
            return this._currentStruct;
        }

        public void Set(object data)
        {
            try
            {
                this.Set((T)data);
            }
            catch (Exception e)
            {
                if (Validator.DEBUG)
                {
                    MessageBox.Show("Ошибка в NewDgwValidatior<T,T1>.Set(object data)\r\n" + e.Message);
                }
            }
        }

        /// <summary>
        /// Запись строк структуры в таблицы.
        /// </summary>
        public void Set(T data)
        {
            this._currentStruct = data;
            int ind = 0;
            for (int i = 0; i < this._dgvM.Length; i++)
            {
                for (int j = 0; j < this._rowsM[i]; j++)
                {
                    for (int z = 0; z < this._columnInfos.Length; z++)
                    {
                        try
                        {
                            IColumnInfo info = this.GetInfo(j, z);
                            if (info == null || info.ColumnType == ColumnsType.NAME)
                            {
                                continue;
                            }
                            object val = this._properties.ElementAt(z - 1).Value.GetValue(data.Rows[ind], null);
                            DataGridViewCell cell = this._dgvM[i][z, j];
                            switch (info.ColumnType)
                            {
                                case ColumnsType.COLOR:
                                    cell.Style.BackColor = (Color)val;
                                    cell.Style.SelectionBackColor = (Color)val;
                                    break;
                                case ColumnsType.TEXT:
                                    cell.Value = val;
                                    this.MarkCell(this._dgvM[i], cell, info.Rule, Convert.ToString(val));
                                    break;
                                case ColumnsType.COMBO:
                                case ColumnsType.CONTROL_COMBO:
                                case ColumnsType.DEPENDENT_COMBO:
                                    var combo = (DataGridViewComboBoxCell)cell;
                                    // Неверное значение показывается маркером, как в NewStructValidator.
                                    if (Convert.ToString(val) == "XXXXX" && !combo.Items.Contains(val))
                                    {
                                        combo.Items.Add(val);
                                    }
                                    cell.Value = val;
                                    break;
                                default:
                                    cell.Value = val;
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            if (Validator.DEBUG)
                            {
                                MessageBox.Show(string.Format("Ошибка в NewDgwValidatior<{0},{1}>.Set()\r\nстрока-{2}\r\nстолбец-{3}\r\n{4}",
                                    typeof(T), typeof(T1), ind, z, e.Message));
                            }
                        }
                    }
                    ind++;
                }
            }
        }

        /// <summary>
        /// Значения по умолчанию во всех ячейках.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < this._dgvM.Length; i++)
            {
                for (int j = 0; j < this._rowsM[i]; j++)
                {
                    for (int z = 0; z < this._columnInfos.Length; z++)
                    {
                        try
                        {
                            IColumnInfo info = this.GetInfo(j, z);
                            if (info == null)
                            {
                                continue;
                            }
                            DataGridViewCell cell = this._dgvM[i][z, j];
                            switch (info.ColumnType)
                            {
                                case ColumnsType.CHEACK:
                                    cell.Value = false;
                                    break;
                                case ColumnsType.COLOR:
                                    cell.Style.BackColor = Color.Green;
                                    cell.Style.SelectionBackColor = Color.Green;
                                    break;
                                case ColumnsType.TEXT:
                                    cell.Value = info.Rule.Min;
                                    cell.Style.BackColor = Color.White;
                                    break;
                                case ColumnsType.COMBO:
                                case ColumnsType.CONTROL_COMBO:
                                case ColumnsType.DEPENDENT_COMBO:
                                    var combo = (DataGridViewComboBoxCell)cell;
                                    combo.Items.Remove("XXXXX");
                                    cell.Value = combo.Items[0];
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            if (Validator.DEBUG)
                            {
                                MessageBox.Show("NewDgwValidatior<T,T1>.Reset\r\n" + e.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проверка строк структуры правилами столбцов.
        /// </summary>
        public bool CheckStruct(object data, bool write, bool visible)
        {
            try
            {
                T dataStruct = (T)data;
                int ind = 0;
                for (int i = 0; i < this._dgvM.Length; i++)
                {
                    for (int j = 0; j < this._rowsM[i]; j++)
                    {
                        for (int z = 0; z < this._columnInfos.Length; z++)
                        {
                            IColumnInfo info = this.GetInfo(j, z);
                            if (info == null || info.ColumnType == ColumnsType.NAME || info.ColumnType == ColumnsType.COLOR ||
                                info.ColumnType == ColumnsType.CHEACK)
                            {
                                continue;
                            }
                            object val = this._properties.ElementAt(z - 1).Value.GetValue(dataStruct.Rows[ind], null);
                            bool valid = info.ColumnType == ColumnsType.TEXT
                                ? info.Rule.IsValid(Convert.ToString(val))
                                : Convert.ToString(val) != "XXXXX";
                            if (!valid)
                            {
                                if (visible)
                                {
                                    this._dgvM[i][z, j].Style.BackColor = Color.Red;
                                    Validator.ShowControl(this._dgvM[i]);
                                }
                                return false;
                            }
                        }
                        ind++;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                if (Validator.DEBUG)
                {
                    MessageBox.Show("NewDgwValidatior<T,T1>.CheckStruct\r\n" + e.Message);
                }
                return false;
            }
        }
        #endregion [Public members]
    }
}

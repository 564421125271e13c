/*
 * Lays out one or more DataGridViews from column descriptions, keeps dependent combo boxes in step
 * with their controlling combo, and reads the grids back into the row array of a T struct. The
 * constructor fills every grid and hooks its events. A change in a control combo refills the
 * dependent combo in the same row. Get walks the grids in order, writing each cell into the
 * matching row struct. Check validates whatever Get returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices.Structures;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    public class DgvValidatorWithDepend<T, T1> : NewDgwValidatior<T, T1>, IValidator
        where T : StructBase, IDgvRowsContainer<T1>, new()
        where T1 : StructBase
    {
        /// <summary>
        /// Single-grid form: wraps the grid and its row count into one-element arrays.
        /// </summary>
        public DgvValidatorWithDepend(DataGridView dgv, int rows, ToolTip toolTip, params IColumnInfo[] columnInfos) :
            this(new[] { dgv }, new[] { rows }, toolTip, columnInfos)
        { }
        public DgvValidatorWithDepend(DataGridView[] dgvs, int[] rows, ToolTip toolTip, params IColumnInfo[] columnInfos)
        {
            this._toolTip = toolTip;
            this._columnInfos = columnInfos;
            this._dgvM = dgvs;
            this._rowsM = rows;
            // The row structs are numbered across all grids together, so the total is the sum of
            // the per-grid counts.
            this._rows = rows.Sum();
            this._currentStruct = new T();
            // Property descriptors come from the first row; every row struct is assumed to share
            // them.
            _properties = _currentStruct.Rows[0].Properties;

            if (_dgvM.All(o => o.Columns.Count != _dgvM[0].Columns.Count) && _dgvM[0].Columns.Count != _columnInfos.Length)
            {
                throw new ArgumentException("Количество столбцов не соответствует количеству описаний");
            }
            for (int i = 0; i < _dgvM.Length; i++)
            {
                _dgvM[i].Rows.Clear();
                for (int j = 0; j < _rowsM[i]; j++)
                {
                    DataGridViewRow dgvr = new DataGridViewRow();
                    foreach (IColumnInfo item in columnInfos)
                    {
                        // Enabled is indexed by grid; an empty array means the column appears in
                        // every grid.
                        if (item.Enabled.Length != 0 && !item.Enabled[i])
                        {
                            continue;
                        }
                        if (item.ColumnType == ColumnsType.NAME)
                        {
                            DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                            // A name column labels row j with its j-th item, so it needs at least
                            // as many items as the grid has rows.
                            cell.Value = item.Items[j];
                            dgvr.Cells.Add(cell);
                        }
                        if (item.ColumnType == ColumnsType.COMBO || item.ColumnType == ColumnsType.CONTROL_COMBO)
                        {
                            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                            cell.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
                            foreach (string t in item.Items)
                            {
                                cell.Items.Add(t);
                            }
                            // Combos start on their first item, so an empty item list throws here.
                            cell.Value = cell.Items[0];
                            dgvr.Cells.Add(cell);
                        }
                        if (item.ColumnType == ColumnsType.TEXT)
                        {
                            DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                            dgvr.Cells.Add(cell);
                        }

                        if (item.ColumnType == ColumnsType.CHEACK)
                        {
                            DataGridViewCheckBoxCell cell = new DataGridViewCheckBoxCell();
                            dgvr.Cells.Add(cell);
                        }

                        if (item.ColumnType == ColumnsType.DEPENDENT_COMBO)
                        {
                            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                            cell.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
                            if (item is ColumnInfoDictionaryComboDependent)
                            {
                                ColumnInfoDictionaryComboDependent descr = (ColumnInfoDictionaryComboDependent)item;
                                // The master column's first item is stored on the dependent
                                // description before its Items are read, so the initial list
                                // matches the master cell's default.
                                ColumnInfoComboControl master = (ColumnInfoComboControl)_columnInfos[descr.MasterColumn];
                                descr.SelectedMasterString = master.Items[0];

                                // A non-null Tag marks the cell as the dictionary variant;
                                // CellEditEnd checks it when refilling.
                                cell.Tag = descr.Items;
                                foreach (var itm in descr.Items.Select(pair => pair.Value))
                                {
                                    cell.Items.Add(itm);
                                }
                            }
                            else
                            {
                                ColumnInfoComboDependent descr = (ColumnInfoComboDependent)item;
                                ColumnInfoComboControl master = (ColumnInfoComboControl)_columnInfos[descr.MasterColumn];
                                descr.SelectedMasterString = master.Items[0];
                                foreach (string t in descr.Items)
                                {
                                    cell.Items.Add(t);
                                }
                            }
                            cell.Value = cell.Items[0];
                            dgvr.Cells.Add(cell);
                        }
                    }
                    _dgvM[i].Rows.Add(dgvr);
                }
                _dgvM[i].CellValidating += _dgv_CellValidating;
                _dgvM[i].EditingControlShowing += dgv_EditingControlShowing;
                _dgvM[i].CellClick += _dgv_CellClick;
                _dgvM[i].CurrentCellDirtyStateChanged += NewDgwValidatior_CurrentCellDirtyStateChanged;
                _dgvM[i].CellValueChanged += NewDgwValidatior_CellValueChanged;
            }
        }
        /// <summary>
        /// Routes every committed cell value into CellEditEnd with that cell's current value.
        /// </summary>
        protected void NewDgwValidatior_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCell cell = ((DataGridView)sender)[e.ColumnIndex, e.RowIndex];
            CellEditEnd((DataGridView)sender, e.ColumnIndex, e.RowIndex, cell.Value);


        }
        /// <summary>
        /// After the base handling, a change in a control combo refills its dependent cell in the
        /// same row and resets it to the first item.
        /// </summary>
        protected void CellEditEnd(DataGridView sender, int column, int row, object value)
        {
            base.CellEditEnd(sender, column, row, value);
            if (_columnInfos[column].ColumnType == ColumnsType.CONTROL_COMBO)
            {
                var masterDescr = (ColumnInfoComboControl)_columnInfos[column];
                ColumnInfoComboDependent slaveDescr = (ColumnInfoComboDependent)_columnInfos[masterDescr.SlaveColumn];
                // SelectedMasterString lives on the shared description rather than on the cell, so
                // it is set just before Items is read for this row.
                slaveDescr.SelectedMasterString = Convert.ToString(sender[column, row].Value);

                var cb = (DataGridViewComboBoxCell)sender[masterDescr.SlaveColumn, row];
                cb.Items.Clear();
                if (cb.Tag != null)
                {
                    var descr = (ColumnInfoDictionaryComboDependent)slaveDescr;
                    cb.Tag = descr.Items;
                    foreach (var itm in descr.Items.Select(pair => pair.Value))
                    {
                        cb.Items.Add(itm);
                    }
                }
                else
                {
                    foreach (string t in slaveDescr.Items)
                    {
                        cb.Items.Add(t);
                    }
                }
                cb.Value = cb.Items[0];
            }
        }
        /// <summary>
        /// Explicit interface member that forwards to the typed Get.
        /// </summary>
        object IValidator.Get() => Get();

        public new T Get()
        {

            foreach (DataGridView dataGrid in this._dgvM)
            {
                // Ends any open edit so values still in an editing control reach the cells before
                // they are read.
                dataGrid.EndEdit();
            }
            // Array.Clone makes a new array, so the rows are written into a copy and assigned back
            // afterwards.
            T1[] structsArray = (T1[])this._currentStruct.Rows.Clone();
            // ind counts struct rows across grids. With rows {3, 2}, rows 0–2 of the first grid
            // fill structs 0–2, and rows 0–1 of the second grid fill structs 3–4.
            int ind = 0;
            for (int i = 0; i < _rowsM.Length; i++)
            {
                for (int j = 0; j < _rowsM[i]; j++)
                {
                    for (int z = 0; z < this._columnInfos.Length; z++)
                    {
                        try
                        {
                            this.GetValueFromDgv(_dgvM[i], ind, z, j, structsArray);
                        }
                        catch (Exception)
                        {
                            if (Validator.DEBUG)
                            {
                                MessageBox.Show(String.Format("Ошибка в GgwValidator<T,T1>.Get() для класса {0} \r\nstructInd={1}\r\ncolInd={2}",
                                    typeof(T), ind, z));
                            }
                        }
                    }
                    ind++;
                }
            }

            this._currentStruct.Rows = structsArray;
            return this._currentStruct;
        }
        /// <summary>
        /// Copies one cell into the matching property of setterValue[structRow]. Grid column c maps
        /// to property c − 1, so column 1 fills the first property.
        /// </summary>
        protected void GetValueFromDgv(DataGridView dgv, int structRow, int column, int row, T1[] setterValue)
        {
            try
            {
                IColumnInfo info = GetInfo(row, column);
                // GetInfo may give no description for this cell, and then nothing is written.
                if (info == null)
                {
                    return;
                }
                if (info.ColumnType == ColumnsType.NAME)
                {
                    return;
                }
                // Combo, control combo, dependent combo, checkbox and multi-combo cells store the
                // raw cell value.
                if (!(info.ColumnType != ColumnsType.DEPENDENT_COMBO && info.ColumnType != ColumnsType.CONTROL_COMBO &&
                    info.ColumnType != ColumnsType.COMBO && info.ColumnType != ColumnsType.CHEACK)
                    || info.ColumnType == ColumnsType.MULTI_COMBO)
                {
                    this._properties.ElementAt(column - 1).Value.SetValue(setterValue[structRow], dgv[column, row].Value);
                }
                if (info.ColumnType == ColumnsType.TEXT)
                {
                    // Text cells are converted through the column's rule from their string form;
                    // an empty cell throws on ToString and is caught below.
                    this._properties.ElementAt(column - 1).Value.SetValue(setterValue[structRow],
                        info.Rule.Parse(dgv[column, row].Value.ToString()));
                }
                if (info.ColumnType == ColumnsType.COLOR)
                {
                    // Colour cells store the cell's background colour, not its value.
                    this._properties.ElementAt(column - 1).Value.SetValue(setterValue[structRow], dgv[column, row].Style.BackColor);
                }
            }
            catch (Exception)
            {
                if (Validator.DEBUG)
                {
                    MessageBox.Show(String.Format("Ошибка в NewDgwValidatior<{0},{1}>.GetValueFromDgv() \r\nстрока-{2} \r\nстолбец{3}",
                                    typeof(T), typeof(T1), row, column));
                }
            }
        }

        /// <summary>
        /// Never produces a message; the result is CheckStruct on a fresh Get with visible set to
        /// true.
        /// </summary>
        public bool Check(out string message, bool write)
        {
            message = null;
            return this.CheckStruct(this.Get(), write, true);
        }
    }
}

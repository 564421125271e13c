/*
 * Binds a DataGridView to a structure of type T, moving values between the grid's cells and T's
 * properties and checking them against per-column rules. The constructor checks the columns
 * against their descriptions, fills combo lists, creates the rows, hooks the grid's events and
 * calls Reset to put defaults in every cell. Set copies a structure into the cells, Get copies the
 * cells back into the single instance held in _currentStruct, Check tests the cells and
 * CheckStruct tests a structure directly. When the first column is NAME it holds row captions
 * taken from its Items, and grid column j maps to property j-1 in the dictionary's key order;
 * otherwise column j maps to property j. Row i is passed as the index argument to indexed
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    /// <summary>
    /// Валидатор для упрощения работы с таблицами
    /// </summary>
    /// <typeparam name="T">Класс для коллекции свойств</typeparam>
    public class NewDgwValidatior<T> : IValidator where T : SYREDOR.Devices.Structures.StructBase
    {
        #region [Private fields]
        /// <summary>
        /// Количество строк в таблице
        /// </summary>
        private int _rows;
        /// <summary>
        /// Элемент управлеиня - таблица
        /// </summary>
        private DataGridView _dgv;
        /// <summary>
        /// Выбранная структура из таблицы
        /// </summary>
        private T _currentStruct;
        /// <summary>
        /// Массив IDataInfo для каждой колонки
        /// </summary>
        private readonly IDataInfo[] _columnInfos;
        /// <summary>
        /// Словарь свойств структуры
        /// </summary>
        private SortedDictionary<int, PropertyInfo> _properties;
        /// <summary>
        /// Подсказки для таблицы
        /// </summary>
        private ToolTip _toolTip;
        #endregion [Private fields]

        /// <summary>
        /// Реализация метода IValidator.Get
        /// </summary>
        /// <returns>Данные</returns>
        object IValidator.Get()
        {
            // Returns the typed result of Get boxed as object; it is the same instance Get keeps
            // in _currentStruct.
            return this.Get();
        }
        /// <summary>
        /// Реализация метода IValidator.Set
        /// </summary>
        /// <param name="data">Данные</param>
        public void Set(object data)
        {
            try
            {
                // If data is not a T the cast throws; the exception is swallowed here, so the grid
                // keeps its current contents.
                this.Set((T)data);
            }
            catch (Exception)
            {
                // The message box is shown only in debug mode; otherwise the failure gives no
                // sign.
                if (Validator.DEBUG)
                {
                    MessageBox.Show("Ошибка в NewDgwValidatior.Set(object data)");
                }
            }
        }
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="dgv">Таблица</param>
        /// <param name="rows">Количество строк</param>
        /// <param name="columnInfos">Столбцы таблицы</param>
        public NewDgwValidatior(DataGridView dgv, int rows, ToolTip toolTip, params IDataInfo[] columnInfos)
        {
            this._toolTip = toolTip;
            this._columnInfos = columnInfos;
            _dgv = dgv;
            _rows = rows;
            // T needs a public parameterless constructor for this call; the instance is created
            // once and reused by every call to Get.
            _currentStruct = Activator.CreateInstance<T>();
            // The property map comes from this instance, and its sorted key order fixes which
            // property each grid column reads and writes.
            _properties = _currentStruct.Properties;

            // The check runs before the grid is changed, so a mismatch leaves the grid untouched.
            if (dgv.Columns.Count != _columnInfos.Length)
            {
                throw new ArgumentException("Количество столбцов не соответствует количеству описаний");
            }
            //заполнение столбцов
            for (int i = 0; i < columnInfos.Length; i++)
            {
                // Only COMBO columns get their lists filled here; DEPENDENT_COMBO and
                // CONTROL_COMBO columns keep whatever items they already have.
                if (columnInfos[i].ColumnType == ColumnsInfos.ColumnsType.COMBO)
                {
                    // A column described as COMBO must be a DataGridViewComboBoxColumn in the
                    // grid, or this cast throws out of the constructor.
                    var column = (DataGridViewComboBoxColumn)dgv.Columns[i];
                    column.Items.Clear();
                    foreach (string item in columnInfos[i].Items)
                    {
                        column.Items.Add(item);
                    }
                }
            }

            // Existing rows are removed first so the grid ends up with exactly rows rows, matching
            // the _rows bound that every loop below uses.
            _dgv.Rows.Clear();
            _dgv.Rows.Add(rows);
            // Both handlers are attached on each construction, so every validator built on the
            // same grid reacts to its events.
            _dgv.EditingControlShowing += dgv_EditingControlShowing;
            _dgv.CellClick += _dgv_CellClick;
            // Reset needs the rows added above, since it writes into cells [j, i] for every row.
            this.Reset();
        }
        
        /// <summary>
        /// Обработчик таблицы
        /// </summary>
        /// <param name="sender">Таблицв</param>
        /// <param name="e">Аргумент события</param>
        private void _dgv_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click on a row or column header is not a cell of a column.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            // The column's description, not the grid column's class, decides how the click is
            // handled.
            ColumnsInfos.ColumnsType columnType = this._columnInfos[e.ColumnIndex].ColumnType;
            // For any of the three combo kinds the cell is put into edit mode so a single click
            // opens its list.
            if ((columnType == ColumnsInfos.ColumnsType.COMBO) || (columnType == ColumnsInfos.ColumnsType.DEPENDENT_COMBO) || (columnType == ColumnsInfos.ColumnsType.CONTROL_COMBO))
            {
                _dgv.BeginEdit(true);
                // Casting a null editing control yields null, which the next line uses to stop
                // when no editor was shown.
                var comboBox = (ComboBox)_dgv.EditingControl;
                if (comboBox == null) return;
                // Opening the list here saves the user a second click on the arrow.
                comboBox.DroppedDown = true;

            }
            if (columnType == ColumnsInfos.ColumnsType.COLOR)
            {
                // A COLOR cell toggles between red and green; any colour other than red, including
                // the green set by Reset, turns red. The selection colour is set too so the cell
                // looks the same while selected.
                if (_dgv.CurrentCell.Style.BackColor == Color.Red)
                {
                    _dgv.CurrentCell.Style.BackColor = Color.Green;
                    _dgv.CurrentCell.Style.SelectionBackColor = _dgv.CurrentCell.Style.BackColor;
                }
                else
                {
                    _dgv.CurrentCell.Style.BackColor = Color.Red;
                    _dgv.CurrentCell.Style.SelectionBackColor = _dgv.CurrentCell.Style.BackColor;
                }
            }
        }

        /// <summary>
        /// Обработчик Отображения элемента редактирования
        /// </summary>
        /// <param name="sender">Таблица</param>
        /// <param name="e">Аргумент события</param>
        private void dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The text editor is shared by every text column, so the column rule is looked up
            // again in each handler from the current cell.
            if (e.Control is DataGridViewTextBoxEditingControl)
            {
                //делегат клавиатурного ввода
                // The grid reuses one text editing control, so the handlers are detached before
                // they are attached; otherwise they would run several times per key.
                this._dgv.EditingControl.KeyPress -= this.EditingControl_KeyPress;
                this._dgv.EditingControl.KeyPress += this.EditingControl_KeyPress;
                this._dgv.EditingControl.TextChanged -= this.EditingControl_TextChanged;
                this._dgv.EditingControl.TextChanged += this.EditingControl_TextChanged;
            }
            else if (e.Control is DataGridViewComboBoxEditingControl)
            {
                // The combo editor is set to an editable drop-down with suggestions taken from its
                // own list items.
                DataGridViewComboBoxEditingControl combo = (DataGridViewComboBoxEditingControl) e.Control;
                combo.DropDownStyle = ComboBoxStyle.DropDown;
                combo.AutoCompleteSource = AutoCompleteSource.ListItems;
                combo.AutoCompleteMode = AutoCompleteMode.Suggest;
                // This handler removes itself after one key, so it is attached again each time a
                // combo editor is shown.
                combo.KeyDown += ComboOnKeyDown;
                // When the editor's list holds the "XXXXX" marker, the editor shows the first item
                // instead and the marker is removed from the list so it cannot be picked.
                if (combo.Items.Contains("XXXXX"))
                {
                    combo.EditingControlFormattedValue = combo.Items[0];
                    combo.Items.Remove("XXXXX");
                }
            }
        }

        /// <summary>
        /// On the first key pressed in a combo editor the open list is closed, so typing goes to
        /// the edit text with its suggestions.
        /// </summary>
        private void ComboOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            ComboBox combo = sender as ComboBox;
            combo.DroppedDown = false;
            combo.KeyDown -= ComboOnKeyDown;
        }

        /// <summary>
        /// Обработчик события изменения текста
        /// </summary>
        /// <param name="sender">Объект отправки</param>
        /// <param name="e">Аргумент события</param>
        private void EditingControl_TextChanged(object sender, EventArgs e)
        {
            // The column is taken from the current cell because the sender is the shared editor
            // and carries no column.
            IDataInfo column = this._columnInfos[this._dgv.CurrentCell.ColumnIndex];
            //если в таблице ячейка с текст
            if (column.ColumnType != ColumnsInfos.ColumnsType.TEXT)
            {
                // Columns that are not TEXT are not coloured or given a tooltip.
                return;
            }
            var edit = (TextBox)sender;
            //проверяем по рулесу
            bool check = column.Rule.IsValid(edit.Text);

            // In .NET the text editor sits inside a panel inside the grid; the panel is coloured
            // too so the whole cell area turns red. Mono puts the editor in the grid itself.
            var cell = this._dgv;
            // When the editor's parent is not a Panel, a throwaway panel takes the colour so the
            // lines below need no null check.
            var panel = edit.Parent as Panel ?? new Panel();
            //если соответствует - все в порядке
            if (check)
            {
                // A valid value restores the normal highlight and white backgrounds and hides any
                // error tooltip left from an earlier keystroke.
                cell.CurrentCell.Style.SelectionBackColor = SystemColors.Highlight;
                panel.BackColor = Color.White;
                cell.CurrentCell.Style.BackColor = Color.White;
                edit.BackColor = Color.White;
                this._toolTip.Hide(edit);
            }
            else
            {
                // An invalid value turns the editor, its panel and the cell red and shows the
                // rule's message to the right of the editor.
                cell.CurrentCell.Style.SelectionBackColor = Color.Red;
                panel.BackColor = Color.Red;
                cell.CurrentCell.Style.BackColor = Color.Red;
                edit.BackColor = Color.Red;
                this._toolTip.Show(column.Rule.ErrorMessage, edit, edit.Width, 0);
            }
        }

        /// <summary>
        /// Запрещающий обработчик ввода
        /// </summary>
        /// <param name="sender">Объект отправки</param>
        /// <param name="e">Аргумент события</param>
        private void EditingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The column's rule decides which keys are blocked, as in the text boxes, so a sign or
            // decimal separator can be typed where the rule allows it.
            e.Handled = this._columnInfos[this._dgv.CurrentCell.ColumnIndex].Rule.IsValidKey(e.KeyChar);
        }

        /// <summary>
        /// Метод чтения из таблицы
        /// </summary>
        /// <returns>Структура данных</returns>
        public T Get()
        {
            // Ending the edit commits text still in the editor, so the value being typed is read
            // as well.
            this._dgv.EndEdit();
            // Rows and columns are walked in full; each cell is handled in its own try block.
            for (int i = 0; i < _rows; i++)
            {
                for (int j = 0; j < _dgv.Columns.Count; j++)
                {
                    try
                    {
                        // Every write in this loop requires the first column to be NAME; that
                        // caption column has no property and is skipped.
                        if ((this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME) && (j == 0))
                        {
                            continue;
                        }
                        // Row i is written through index argument i; a property without an index is
                        // written without one, as Set reads it.
                        var index = _properties.ElementAt(j - 1).Value.GetIndexParameters().Length != 0 ? new object[] { i } : null;
                        if ((this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME) &&
                            (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.COMBO))
                        {
                            // A combo cell's value is stored as it is, with no parsing.
                            _properties.ElementAt(j-1).Value.SetValue(_currentStruct, _dgv[j, i].Value, index);
                        }
                        // Text cells are parsed by the column rule. For example, with a NAME
                        // column, cell [2, 3] goes through column 2's rule into property
                        // ElementAt(1) with index {3}.
                        if ((this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME) &&
                            (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.TEXT))
                        {
                            _properties.ElementAt(j-1).Value.SetValue(_currentStruct,
                                 this._columnInfos[j].Rule.Parse(_dgv[j, i].Value.ToString()), index);
                        }

                        // For a COLOR cell the stored value is the cell's background colour, the
                        // one toggled by clicks.
                        if ((this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME) &&
                            (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.COLOR))
                        {
                            _properties.ElementAt(j-1).Value.SetValue(_currentStruct,
                                (object)_dgv[j, i].Style.BackColor, index);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing cell, such as one whose text the rule cannot parse, is
                        // skipped, so that property element keeps its previous value while the
                        // other cells are still read.
                        if (Validator.DEBUG)
                        {
                            MessageBox.Show("NewDgwValidatior.Get\r\n" + e.ToString());
                        } 
                        continue;
                    }
                }
            }
            // The same instance is returned on every call, so a caller holding an earlier result
            // sees it change on the next Get.
            return _currentStruct;
        }
        /// <summary>
        /// Метод записи в таблицу
        /// </summary>
        /// <param name="data">Структура данных</param>
        public void Set(T data)
        {
            // Each cell is written inside its own try block, so one failing property does not stop
            // the rest of the grid from filling.
            for (int i = 0; i < _rows; i++)
            {
                for (int j = 0; j < _dgv.Columns.Count; j++)
                {
                    try
                    {
                        // With a NAME column the first column shows captions and the others are
                        // offset by one against the property map.
                        if (this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME)
                        {
                            if (j == 0)
                            {
                                // Captions come from the NAME column's Items by row, so Items
                                // needs at least _rows entries; a missing one fails only that
                                // cell.
                                _dgv[j, i].Value = _columnInfos[0].Items[i];
                            }
                            else
                            {
                                // The index argument is used only for indexed properties; a plain
                                // property is read the same value for every row.
                                var columns = _properties.ElementAt(j - 1).Value.GetIndexParameters();
                                object val = _properties.ElementAt(j - 1).Value.GetValue(data,columns.Length!=0 ? new object[] { i } : null);
                                // Colours are not held as cell values; they go into the background
                                // and selection colours, which is also where Get reads them.
                                if (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.COLOR)
                                {
                                    // The unboxing needs the property's value to be a Color; any
                                    // other type throws and the cell is skipped.
                                    _dgv[j, i].Style.BackColor = (Color)val;
                                    _dgv[j, i].Style.SelectionBackColor = (Color)val;
                                }
                                else if (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.TEXT)
                                {
                                    // The value is tested through its string form, the same form
                                    // in which the user edits it.
                                    bool check = this._columnInfos[j].Rule.IsValid(val.ToString());
                                    if (check)
                                    {
                                        _dgv[j, i].Style.BackColor = Color.White;
                                        _dgv[j, i].Style.SelectionBackColor = Color.White;
                                        _dgv[j, i].Value = val;
                                    }
                                    else
                                    {
                                        _dgv[j, i].Style.BackColor = Color.Red;
                                        _dgv[j, i].Style.SelectionBackColor = Color.Red;
                                        // A value that fails its rule is shown on red with the
                                        // "XXXXX" marker instead of the value itself, and Check
                                        // later tests this text through the column rule.
                                        _dgv[j, i].Value = "XXXXX";
                                    }
                                }
                                else
                                {
                                    _dgv[j, i].Value = val;
                                }
                            }
                        }
                        else
                        {
                            // Without a NAME column every property is read with the row as index
                            // and shown as text, whatever the column type.
                            _dgv[j, i].Value = _properties.ElementAt(j).Value.GetValue(data, new object[] {i}).ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        if (Validator.DEBUG)
                        {
                            MessageBox.Show("NewDgwValidatior.Set\r\n" + e.Message);
                        } 
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Очистка ячейки
        /// </summary>
        /// <param name="dataGridViewCell">Ячейка таблицы</param>
        /// <param name="info">Описание ячейки</param>
        private void ResetCell(DataGridViewCell dataGridViewCell, IDataInfo info)
        {
            // Column types not listed here keep whatever the cell already holds.
            switch (info.ColumnType)
            {
                case ColumnsInfos.ColumnsType.CHEACK:
                    dataGridViewCell.Value = false;
                    break;
                // Green is the colour the click handler switches back to from red.
                case ColumnsInfos.ColumnsType.COLOR:
                    dataGridViewCell.Style.BackColor = Color.Green;
                    dataGridViewCell.Style.SelectionBackColor = Color.Green;
                    break;
                // The first list item is the default, so a COMBO column needs at least one item.
                case ColumnsInfos.ColumnsType.COMBO:
                    dataGridViewCell.Value = info.Items[0];
                    break;
                // A text cell starts at the rule's minimum value.
                case ColumnsInfos.ColumnsType.TEXT:
                    dataGridViewCell.Value = info.Rule.Min;
                    break;
            }
        }
        /// <summary>
        /// Очистка всей таблицы
        /// </summary>
        public void Reset()
        {
            // Called from the constructor after the rows are added, and it can be called again to
            // restore every cell's default.
            for (int i = 0; i < _rows; i++)
            {
                for (int j = 0; j < _dgv.Columns.Count; j++)
                {
                    try
                    {
                        if (this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME)
                        {
                            if (j == 0)
                            {
                                // Captions are written again here so that after a reset the first
                                // column still names each row.
                                _dgv[j, i].Value = _columnInfos[0].Items[i];
                            }
                            else
                            {
                                ResetCell(_dgv[j, i], this._columnInfos[j]);
                            }
                        }
                        else
                        {
                            // Without a NAME column every column, including the first, gets a
                            // default value.
                            ResetCell(_dgv[j, i], this._columnInfos[j]);
                        }
                    }
                    catch (Exception e)
                    {
                        if (Validator.DEBUG)
                        {
                            MessageBox.Show("NewDgwValidatior.Set\r\n" + e.ToString());
                        }
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Метод проверки содержимого таблицы
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <returns>Результат проверки</returns>
        public bool Check(out string message, bool write)
        {
            // The message stays null on every path; a false result is the only sign of failure.
            message = null;
            // The scan stops at the first bad cell, calls Validator.ShowControl with the grid and
            // returns false.
            for (int i = 0; i < _rows; i++)
            {
                for (int j = 0; j < _dgv.Columns.Count; j++)
                {
                    try
                    {
                        // Like Get, the tests here run only when the first column is NAME.
                        if ((this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME) && (j == 0))
                        {
                            continue;
                        }
                        if ((this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME) &&
                            (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.COMBO))
                        {
                            // A combo cell holding the marker counts as having no valid choice.
                            if (_dgv[j, i].Value.ToString() == "XXXXX")
                            {
                                Validator.ShowControl(_dgv);
                                return false;
                            }
                        }
                        if ((this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME) &&
                            (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.TEXT))
                        {
                            // The cell's current text is tested, so a value entered but not
                            // committed is not seen here, unlike in Get.
                            bool result = this._columnInfos[j].Rule.IsValid(_dgv[j, i].Value.ToString());
                            if (!result)
                            {
                                Validator.ShowControl(_dgv);
                                return false;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (Validator.DEBUG)
                        {
                            MessageBox.Show("NewDgwValidatior.Chech\r\n" + e.ToString());
                        }
                        // Any exception, for example a null cell value whose ToString throws,
                        // makes the whole check fail, whereas Get and Set go on to the next cell.
                        return false;
                    }
                }
            }
            // Reached only when every tested cell passed.
            return true;
        }
        /// <summary>
        /// метод проверки структуры в таблице
        /// </summary>
        /// <param name="data">Структура данных</param>
        /// <returns>Результат проверки</returns>
        public bool CheckStruct(object data, bool write, bool visible)
        {
            // The structure itself is tested, not the grid; the grid is only passed to
            // Validator.ShowControl when a value fails.
            for (int i = 0; i < _rows; i++)
            {
                for (int j = 0; j < _dgv.Columns.Count; j++)
                {
                    try
                    {
                        // Column-to-property mapping and indexing follow the same rules as in Set.
                        if (this._columnInfos[0].ColumnType == ColumnsInfos.ColumnsType.NAME)
                        {
                            if (j == 0)
                            {
                                continue;
                            }
                            // For example, with a NAME column, grid column 3 reads property
                            // ElementAt(2); if that property is indexed, row 5 passes {5}.
                            var columns = _properties.ElementAt(j - 1).Value.GetIndexParameters();
                            object val = _properties.ElementAt(j - 1).Value.GetValue(data, columns.Length != 0 ? new object[] { i } : null);
                            // Colours have no rule, so they are not tested.
                            if (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.COLOR)
                            {
                                continue;
                            }
                            else if (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.TEXT)
                            {
                                // The value is tested through its string form, as Set does before
                                // showing it.
                                bool check = this._columnInfos[j].Rule.IsValid(val.ToString());
                                if (!check)
                                {
                                    Validator.ShowControl(_dgv);
                                    return false;
                                }
                            }
                            else if (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.COMBO)
                            {
                                // A combo value equal to the marker fails the check, just as in
                                // the grid.
                                if (val.ToString() == "XXXXX")
                                {
                                    Validator.ShowControl(_dgv);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // Without a NAME column, column j maps directly to property j, indexed by row.
                            string val = _properties.ElementAt(j).Value.GetValue(data, new object[] { i }).ToString();
                            // A column fails if it is TEXT and its rule rejects the value, or
                            // COMBO and the value is the marker; other types pass.
                            if ((this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.TEXT && !this._columnInfos[j].Rule.IsValid(val)) ||
                                (this._columnInfos[j].ColumnType == ColumnsInfos.ColumnsType.COMBO && val == "XXXXX"))
                            {
                                Validator.ShowControl(_dgv);
                                return false;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (Validator.DEBUG)
                        {
                            MessageBox.Show("NewDgwValidatior.Set\r\n" + e.ToString());
                        }
                        // A property that cannot be read with the row index, or whose value is
                        // null, makes the whole check fail.
                        return false;
                    }
                }
            }
            // Reached only when every row and column passed.
            return true;
        }

    }
}

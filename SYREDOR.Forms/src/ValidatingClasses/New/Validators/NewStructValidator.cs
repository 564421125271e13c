/*
 * Binds the properties of a StructBase record to WinForms controls by position: entry n of the
 * control descriptions handles property n in enumeration order. The constructor fills combo box
 * item lists, passes combo, masked text and numeric controls with the tool tip to support objects,
 * then calls Reset to put defaults on screen. Set pushes a record into the controls and keeps it
 * as the current record; Get writes the control contents back into that same instance and returns
 * it. Check validates what the controls show, CheckStruct validates a record's stored values, and
 * both mark the first bad control and recurse into nested validators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices.Structures;
using SYREDOR.Forms.ValidatingClasses.ControlsSupportClasses;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;
using SYREDOR.Forms.ValidatingClasses.New.ControlInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    public class NewStructValidator<T> : IValidator where T : StructBase
    {
        #region [Private fileds]
        /// <summary>
        /// Order matters: entry i describes property i of T, so a column of a kind that no method
        /// handles still takes up a position.
        /// </summary>
        private readonly IControlInfo[] _controlInfos;
        private readonly ToolTip _toolTip;
        /// <summary>
        /// Starting record, built with T's parameterless constructor (Activator throws if T has
        /// none); Set replaces it with the caller's instance.
        /// </summary>
        private T _currentStruct = Activator.CreateInstance<T>();
        private readonly List<ComboboxSupport> _comboboxSupports;
        private readonly List<TextboxSupport> _textboxSupports;
        private readonly List<NumericUpDownSupport> _numericUpDownSupports;
        #endregion [Private fileds]
        #region [Ctor's]

        /// <summary>
        /// The cast of CurrentControl depends on ColumnType: a ComboBox for COMBO, a ComboBox array
        /// for MULTI_COMBO, a MaskedTextBox for TEXT and a NumericUpDown for UPDOWNTEXT; any other
        /// control type throws InvalidCastException here, outside any try.
        /// </summary>
        public NewStructValidator(ToolTip toolTip, params IControlInfo[] controlInfos)
        {
            this._comboboxSupports = new List<ComboboxSupport>();
            this._textboxSupports = new List<TextboxSupport>();
            this._numericUpDownSupports = new List<NumericUpDownSupport>();
            this._controlInfos = controlInfos;
            this._toolTip = toolTip;

            foreach (var c in _controlInfos)
            {
                switch (c.ColumnType)
                {
                    // Nested validator and check box columns get no support object and are read
                    // and written directly by the other methods; colour columns are handled by
                    // none of the methods.
                    case ColumnsType.COLOR:
                        continue;
                    case ColumnsType.VALIDATOR:
                        continue;
                    case ColumnsType.CHEACK:
                        continue;
                    case ColumnsType.COMBO:
                        {
                            var combo = (ComboBox) c.CurrentControl;
                            // Clearing first leaves exactly the description's items in the list,
                            // which is what Reset and Set then select from.
                            combo.Items.Clear();
                            combo.Items.AddRange(c.Items.ToArray());

                            this._comboboxSupports.Add(new ComboboxSupport(combo, c, toolTip));
                        }
                        continue;
                    case ColumnsType.MULTI_COMBO:
                        {
                            // Every combo box in the array gets the same item list and its own
                            // support object, all tied to the one description.
                            var combos = (ComboBox[]) c.CurrentControl;
                            foreach (var combo in combos)
                            {
                                combo.Items.Clear();
                                combo.Items.AddRange(c.Items.ToArray());

                                this._comboboxSupports.Add(new ComboboxSupport(combo, c, toolTip));
                            }
                        }
                        continue;
                    case ColumnsType.TEXT:
                        {
                            var mTextBox = (MaskedTextBox) c.CurrentControl;
                            this._textboxSupports.Add(new TextboxSupport(mTextBox, c, toolTip));
                        }
                        continue;
                    case ColumnsType.UPDOWNTEXT:
                        {
                            var numBox = (NumericUpDown) c.CurrentControl;
                            this._numericUpDownSupports.Add(new NumericUpDownSupport(numBox, c, toolTip));
                        }
                        continue;
                }
            }

            // Reset runs last, after the item lists are filled, so the default selections exist
            // among the items.
            this.Reset();
        }

        #endregion [Ctor's]
        #region [Public members]
        /// <summary>
        /// Walks T's properties in order alongside the descriptions, stopping when descriptions run
        /// out, and writes each control's value into the current record. The result is the same
        /// instance every time, and after Set it is the caller's own record, so Get changes that
        /// record in place. There is no try, so a failing cast or parse reaches the caller.
        /// </summary>
        public T Get()
        {
            int index = 0;
            foreach (var kvp in this._currentStruct.Properties)
            {
                // Properties beyond the last description keep whatever values they already hold.
                if (this._controlInfos.Length <= index)
                    break;

                // Colour columns match no case, so their property is left as it is while index
                // still advances.
                switch (this._controlInfos[index].ColumnType)
                {
                    case ColumnsType.CHEACK:
                        {
                            var checkBox = (CheckBox)this._controlInfos[index].CurrentControl;
                            kvp.Value.SetValue(this._currentStruct, checkBox.Checked, null);
                            break;
                        }
                    case ColumnsType.TEXT:
                        {
                            var textBox = (MaskedTextBox)this._controlInfos[index].CurrentControl;
                            // The description's rule turns the text into the property's value;
                            // whatever Parse throws goes to the caller.
                            kvp.Value.SetValue(this._currentStruct, this._controlInfos[index].Rule.Parse(textBox.Text), null);
                            break;
                        }
                    case ColumnsType.COMBO:
                        {
                            var textBox = (ComboBox)this._controlInfos[index].CurrentControl;
                            // The selected item is stored as it is; with nothing selected the
                            // property gets null.
                            kvp.Value.SetValue(this._currentStruct, textBox.SelectedItem, null);
                            break;
                        }
                    case ColumnsType.MULTI_COMBO:
                        {
                            var combos = (ComboBox[])this._controlInfos[index].CurrentControl;
                            // Each box's selection becomes one array element, so the array has one
                            // entry per combo box in array order.
                            kvp.Value.SetValue(this._currentStruct, combos
                                .Select(combo => (string)combo.SelectedItem)
                                .ToArray(), null);
                            break;
                        }
                    case ColumnsType.VALIDATOR:
                        {
                            var val = (IValidator)this._controlInfos[index].CurrentControl;
                            // The nested validator builds its own sub-record, which becomes this
                            // property's value.
                            kvp.Value.SetValue(this._currentStruct, val.Get(), null);
                            break;
                        }
                    case ColumnsType.UPDOWNTEXT:
                        {
                            var numBox = (NumericUpDown)this._controlInfos[index].CurrentControl;
                            // NumericUpDown.Value is a decimal, so it is converted to the
                            // property's own type; for a ushort property, 12m becomes 12.
                            kvp.Value.SetValue(this._currentStruct, Convert.ChangeType(numBox.Value, kvp.Value.PropertyType), null);
                            break;
                        }
                }
                index++;
            }

            return this._currentStruct;
        }

        /// <summary>
        /// Makes data the current record and copies each property to its control by position, the
        /// reverse of Get. There is no try: a cast that does not fit the column kind, or a value
        /// outside a NumericUpDown's Minimum..Maximum, throws to the caller.
        /// </summary>
        public void Set(T data)
        {
            int index = 0;
            this._currentStruct = data;
            foreach (var kvp in data.Properties)
            {
                if (this._controlInfos.Length <= index)
                    break;

                switch (this._controlInfos[index].ColumnType)
                {
                    case ColumnsType.CHEACK:
                        {
                            var checkBox = (CheckBox)this._controlInfos[index].CurrentControl;
                            // The property must hold a bool; null or another type throws on
                            // unboxing.
                            checkBox.Checked = (bool)kvp.Value.GetValue(data, null);
                            break;
                        }
                    case ColumnsType.TEXT:
                        {
                            var textBox = (MaskedTextBox)this._controlInfos[index].CurrentControl;
                            // A null property value throws NullReferenceException here.
                            textBox.Text = kvp.Value.GetValue(data, null).ToString();
                            break;
                        }
                    case ColumnsType.COMBO:
                        {
                            var combo = (ComboBox)this._controlInfos[index].CurrentControl;
                            var str = (string)kvp.Value.GetValue(data, null);
                            // The marker value is added to the items before being selected, so the
                            // combo box can show it.
                            if (str == "XXXXX")
                            {
                                combo.Items.Add(str);
                            }
                            combo.SelectedItem = str;
                            break;
                        }
                    case ColumnsType.MULTI_COMBO:
                        {
                            var combos = (ComboBox[])this._controlInfos[index].CurrentControl;
                            var str = (string[])kvp.Value.GetValue(data, null);
                            // The loop follows the combo box count, so the stored array needs at
                            // least that many entries or IndexOutOfRangeException is thrown.
                            for (var j = 0; j < combos.Length; j++)
                            {
                                if (str[j] == "XXXXX")
                                {
                                    combos[j].Items.Add(str[j]);
                                }
                                combos[j].SelectedItem = str[j];
                            }
                            break;
                        }
                    case ColumnsType.VALIDATOR:
                        {
                            var val = (IValidator)this._controlInfos[index].CurrentControl;
                            // _currentStruct is data at this point, so the nested validator
                            // receives this record's own sub-record.
                            var current = this._currentStruct;
                            val.Set(kvp.Value.GetValue(current, null));
                            break;
                        }
                    case ColumnsType.UPDOWNTEXT:
                        {
                            var numBox = (NumericUpDown)this._controlInfos[index].CurrentControl;
                            // A value outside the control's Minimum..Maximum makes the Value
                            // setter throw ArgumentOutOfRangeException.
                            numBox.Value = Convert.ToDecimal(kvp.Value.GetValue(data, null));
                            break;
                        }
                }
                index++;
            }
        }

        /// <summary>
        /// The interface form returns the same record instance as the typed Get.
        /// </summary>
        object IValidator.Get() => this.Get();

        /// <summary>
        /// A data object that is not a T throws InvalidCastException.
        /// </summary>
        public void Set(object data)
        {
            this.Set((T) data);
        }

        /// <summary>
        /// Puts every control back to its default: check boxes off, text and numeric fields at the
        /// rule's Min, combo boxes on the first item, nested validators reset. An exception stops
        /// the loop, leaving later controls unchanged, and is swallowed; a message appears only
        /// when Validator.DEBUG is set.
        /// </summary>
        public void Reset()
        {
            try
            {
                foreach (var info in this._controlInfos)
                {
                    switch (info.ColumnType)
                    {
                        case ColumnsType.CHEACK:
                            {
                                var checkBox = (CheckBox) info.CurrentControl;
                                checkBox.Checked = false;
                                continue;
                            }
                        case ColumnsType.TEXT:
                            {
                                var textBox = (MaskedTextBox) info.CurrentControl;
                                textBox.Text = info.Rule.Min.ToString();
                                continue;
                            }
                        case ColumnsType.COMBO:
                            {
                                var combo = (ComboBox) info.CurrentControl;
                                // Items[0] needs a non-empty item list; an empty one throws and
                                // ends the reset here.
                                combo.SelectedItem = info.Items[0];
                                continue;
                            }
                        case ColumnsType.MULTI_COMBO:
                            {
                                var combos = (ComboBox[]) info.CurrentControl;
                                foreach (var combo in combos)
                                {
                                    combo.SelectedItem = info.Items[0];
                                }
                                continue;
                            }
                        case ColumnsType.VALIDATOR:
                            {
                                var val = (IValidator) info.CurrentControl;
                                val.Reset();
                                continue;
                            }
                        case ColumnsType.UPDOWNTEXT:
                            {
                                var numBox = (NumericUpDown) info.CurrentControl;
                                // Rule.Min becomes a decimal, e.g. a Min of 0 gives 0m, which must
                                // lie within the control's own Minimum..Maximum.
                                numBox.Value = Convert.ToDecimal(info.Rule.Min);
                                continue;
                            }
                    }
                }
            }
            catch (Exception)
            {
                if (Validator.DEBUG)
                    MessageBox.Show(string.Format("Ошибка в StructValidator.Reset() для класса {0}", typeof (T)));
            }
        }

        /// <summary>
        /// Overload that drops the message coming from nested validators.
        /// </summary>
        public bool Check(bool write = true)
        {
            string message;
            return Check(out message, write);
        }

        #endregion [Public members]
        #region [IValidator members]
        /// <summary>
        /// Validates what the controls currently show, in description order, and returns false at
        /// the first failure, so only that control is marked. This level never fills message; only
        /// a nested validator can. Check box, colour and numeric columns are not checked. Any
        /// exception, such as a null combo selection reaching ToString, is caught and yields false.
        /// </summary>
        public bool Check(out string message, bool write)
        {
            message = null;
            try
            {
                bool ret = true;
                foreach (var info in this._controlInfos)
                {
                    switch (info.ColumnType)
                    {
                        case ColumnsType.CHEACK:
                            continue;
                        case ColumnsType.TEXT:
                            {
                                if (info.Rule.IsValid(((MaskedTextBox) info.CurrentControl).Text))
                                    continue;
                                var ctrl = (Control) info.CurrentControl;
                                // A bad text field turns red, is brought into view and gets a tool
                                // tip just below it with the allowed range; a rule with Min 0 and
                                // Max 100 shows 0 .. 100.
                                ctrl.BackColor = System.Drawing.Color.Red;
                                Validator.ShowControl(ctrl);
                                this._toolTip.Show(string.Empty, ctrl, 0);
                                this._toolTip.Show(string.Format("Диапазон {0} .. {1}", info.Rule.Min, info.Rule.Max),
                                    ctrl, 0, ctrl.Height);
                                return false;
                            }
                        case ColumnsType.COMBO:
                            {
                                // A selected marker value fails the check and brings the box into
                                // view.
                                var selected = ((ComboBox) info.CurrentControl).SelectedItem.ToString();
                                if (selected == "XXXXX")
                                {
                                    Validator.ShowControl((Control) info.CurrentControl);
                                    return false;
                                }
                                break;
                            }
                        case ColumnsType.MULTI_COMBO:
                            {
                                var combos = (ComboBox[]) info.CurrentControl;
                                // The first combo box in array order whose selection is the marker
                                // is shown, and the check fails.
                                var selItems = combos.Select(combo => (string) combo.SelectedItem).ToArray();
                                for (int i = 0; i < selItems.Length; i++)
                                {
                                    if (selItems[i] == "XXXXX")
                                    {
                                        Validator.ShowControl((Control) combos[i]);
                                        return false;
                                    }
                                }
                                break;
                            }
                        case ColumnsType.VALIDATOR:
                            {
                                var valid = (IValidator) info.CurrentControl;
                                // A nested failure ends this check as well, and the nested message
                                // is passed out unchanged.
                                var isValid = valid.Check(out message, write);
                                if (isValid == false)
                                    return false;
                                continue;
                            }
                    }
                }

                // Reaching the end means no column failed.
                return ret;
            }
            catch (Exception)
            {
                if (Validator.DEBUG)
                    MessageBox.Show("Ошибка в NewStructValidator.CheckStruct(object data)");
                return false;
            }
        }

        /// <summary>
        /// Validates a record's stored values rather than the control contents, pairing properties
        /// with descriptions by position as Get does, yet marking the matching control when a value
        /// fails. write and visible are only passed on to nested validators. The first failure
        /// returns false; exceptions, a data object that is not a T among them, are caught and
        /// return false.
        /// </summary>
        public bool CheckStruct(object data, bool write, bool visible)
        {
            int index;
            T dataStruct;
            try
            {
                index = 0;
                dataStruct = (T) data;
                foreach (var kvp in dataStruct.Properties)
                {
                    if (index >= this._controlInfos.Length)
                        break;
                    switch (this._controlInfos[index].ColumnType)
                    {
                        case ColumnsType.CHEACK:
                            break;
                        case ColumnsType.TEXT:
                            {
                                // The stored value is checked as text, so a property holding 250
                                // is tested as "250"; a null value throws and ends in false
                                // through the catch.
                                if (this._controlInfos[index].Rule.IsValid(kvp.Value.GetValue(data, null).ToString()))
                                    break;
                                var ctrl = (Control) this._controlInfos[index].CurrentControl;
                                Validator.ShowControl(ctrl);
                                ctrl.BackColor = System.Drawing.Color.Red;
                                this._toolTip.Show(string.Empty, ctrl, 0);
                                this._toolTip.Show(
                                    string.Format("Диапазон {0} .. {1}", this._controlInfos[index].Rule.Min,
                                        this._controlInfos[index].Rule.Max), ctrl, 0, ctrl.Height);
                                return false;
                            }
                        case ColumnsType.COMBO:
                            {
                                var val = (string)kvp.Value.GetValue(data, null);
                                // A stored marker value fails the record even if the combo box
                                // shows something else.
                                if (val == "XXXXX")
                                {
                                    Validator.ShowControl((Control) this._controlInfos[index].CurrentControl);
                                    return false;
                                }
                                break;
                            }
                        case ColumnsType.MULTI_COMBO:
                            {
                                // The record's own values are checked; a marker shows its combo box.
                                var textBoxes = (ComboBox[]) this._controlInfos[index].CurrentControl;
                                var tBStrings = (string[]) kvp.Value.GetValue(data, null);
                                for (int i = 0; i < tBStrings.Length; i++)
                                {
                                    if (tBStrings[i] == "XXXXX")
                                    {
                                        Validator.ShowControl((Control) textBoxes[i]);
                                        return false;
                                    }
                                }
                                break;
                            }
                        case ColumnsType.VALIDATOR:
                            {
                                var val = (IValidator) this._controlInfos[index].CurrentControl;
                                // The nested value is read from the record being checked.
                                var isValid = val.CheckStruct(kvp.Value.GetValue(data, null), write, visible);
                                if (isValid == false)
                                    return false;
                                break;
                            }
                    }
                    // index advances for every property that reached the switch, kinds with no
                    // case included, which keeps the position pairing.
                    index++;
                }
                return true;
            }
            catch (Exception)
            {
                if (Validator.DEBUG)
                    MessageBox.Show("Ошибка в NewStructValidator.CheckStruct(object data)");
                return false;
            }
        }
        #endregion [IValidator members]
    }
}

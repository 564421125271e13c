using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.managers;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Общее для окон свойств элементов: строки "подпись - поле", кнопки ОК и Отмена, список
    /// инверсии выводов. При каждом показе поля заполняются из описания элемента, по ОК
    /// записываются в него.
    /// </summary>
    public abstract class PropFormBase : PropForm
    {
        private readonly TableLayoutPanel _table;
        private CheckedListBox _inversion;
        private List<PinDesc> _pins = new List<PinDesc>();

        protected PropFormBase(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            Controls.Add(_table);

            var ok = new Button { Name = "okButton", Text = "ОК" };
            var cancel = new Button { Name = "cancelButton", Text = "Отмена", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                if (!SaveDesc(PropFormDescriptor)) return;
                if (_inversion != null) SaveInversion(PropFormDescriptor);
                okClicked = true;
                Close();
            };
            AcceptButton = ok;
            CancelButton = cancel;
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            _table.Controls.Add(buttons, 0, 99);
            _table.SetColumnSpan(buttons, 2);
        }

        protected T AddRow<T>(string label, T control) where T : Control
        {
            int row = _table.RowCount++;
            _table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            control.Width = 200;
            _table.Controls.Add(control, 1, row);
            return control;
        }

        /// <summary>
        /// Добавляет список выводов, в котором отмечены инверсные.
        /// </summary>
        protected void AddInversionList()
        {
            _inversion = AddRow("Инверсия", new CheckedListBox { Name = "inversionList", CheckOnClick = true, Height = 120 });
        }

        /// <summary>
        /// Выводы, которые покажет список инверсии и которые запишутся в описание по ОК.
        /// </summary>
        protected List<PinDesc> Pins
        {
            get { return _pins; }
            set
            {
                _pins = value;
                if (_inversion == null) return;
                _inversion.Items.Clear();
                foreach (var pin in _pins)
                {
                    string side = pin.Orientation == PinOrientation.PO_LEFT ? "вход" : "выход";
                    _inversion.Items.Add($"{side} {pin.Position} {pin.PinName}".TrimEnd(), pin.PinType == PinType.PT_INVERSE);
                }
            }
        }

        private void SaveInversion(BlockDesc desc)
        {
            for (int i = 0; i < _pins.Count; i++)
            {
                _pins[i].PinType = _inversion.GetItemChecked(i) ? PinType.PT_INVERSE : PinType.PT_DIRECT;
            }
            desc.listPinDesc = _pins;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible || PropFormDescriptor == null) return;
            okClicked = false;
            Pins = PropFormDescriptor.listPinDesc.Select(p => new PinDesc(p)).ToList();
            LoadDesc(PropFormDescriptor);
        }

        /// <summary>
        /// Заполняет поля окна из описания.
        /// </summary>
        protected abstract void LoadDesc(BlockDesc desc);

        /// <summary>
        /// Записывает поля в описание; false - значения неверны, окно остаётся открытым.
        /// </summary>
        protected abstract bool SaveDesc(BlockDesc desc);

        protected static string Get(BlockDesc desc, string key, string defaultValue)
        {
            string value;
            return desc.userData.TryGetValue(key, out value) ? value : defaultValue;
        }

        protected static decimal GetNumber(BlockDesc desc, string key, NumericUpDown control)
        {
            decimal value;
            if (!decimal.TryParse(Get(desc, key, string.Empty), out value)) value = control.Minimum;
            return Math.Max(control.Minimum, Math.Min(control.Maximum, value));
        }

        protected static List<string> NumberedList(string prefix, int first, int count)
        {
            return Enumerable.Range(first, count).Select(i => prefix + i).ToList();
        }
    }
}

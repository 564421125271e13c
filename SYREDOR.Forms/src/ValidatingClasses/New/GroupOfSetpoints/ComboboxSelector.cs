/*
 * Lets a combo box choose among named setpoint groups. It reports the selected index as the group
 * number and raises OnSelect, then OnRefreshInfoTable, whenever the selection changes.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SYREDOR.Forms.ValidatingClasses.New.GroupOfSetpoints
{
    public class ComboboxSelector : ISetpointsSelector
    {
        private readonly ComboBox _comboBox;

        public event System.Action OnSelect;
        public event System.Action NeedCopyGroup;
        public event System.Action OnRefreshInfoTable;

        public ComboboxSelector(ComboBox comboBox, List<string> groupsNames)
        {
            this._comboBox = comboBox;
            this._comboBox.Items.Clear();
            this._comboBox.Items.AddRange(groupsNames.ToArray());
            this.GroupCount = groupsNames.Count;
            // The first group is selected before the handler is attached, so construction does not
            // raise the events. An empty names list makes this assignment throw.
            this._comboBox.SelectedIndex = 0;
            this._comboBox.SelectedIndexChanged += this._comboBox_SelectedIndexChanged;
        }

        private void _comboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            OnSelect?.Invoke();
            OnRefreshInfoTable?.Invoke();
        }

        public int SelectedGroup
        {
            get
            {
                // A cleared selection (-1) reads as group 0.
                return this._comboBox.SelectedIndex < 0
                    ? 0
                    : this._comboBox.SelectedIndex;
            }
            // Setting a different index raises SelectedIndexChanged, and with it OnSelect.
            set { this._comboBox.SelectedIndex = value; }
        }

        public int GroupCount { get; }

        public string GetErrorMeessage(int number)
        {
            // The message quotes the display text of the item at that index, so the index must
            // fall within the list.
            return $"Обнаружены ошибки в уставках \"{this._comboBox.Items[number]}\"";
        }
    }
}

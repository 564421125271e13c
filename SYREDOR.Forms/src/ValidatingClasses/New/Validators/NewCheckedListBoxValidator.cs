/*
 * Maps the checked state of a CheckedListBox to and from the BitArray of an IBitField struct.
 * Without a dictionary, item i is bit i. With one, each key is a bit index and its text is the
 * list entry, matched by string. Get and Set move data between the list and the one struct
 * instance, and Check and CheckStruct accept everything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices.Structures;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    public class NewCheckedListBoxValidator<T> : IValidator where T : StructBase, IBitField, new()
    {
        private readonly CheckedListBox _checkedListBox;
        /// <summary>
        /// Set only by the dictionary constructor; it selects key-based bit mapping in Get and Set.
        /// </summary>
        private readonly bool _dictionary;
        private T _currentStruct;
        private readonly Dictionary<ushort, string> _items;
        #region Конструкторы
        public NewCheckedListBoxValidator(CheckedListBox checkedListBox)
        {
            this._currentStruct = new T();
            this._checkedListBox = checkedListBox;
        }
        public NewCheckedListBoxValidator(CheckedListBox checkedListBox, List<string> items)
        {
            this._currentStruct = new T();
            this._checkedListBox = checkedListBox;
            if (items != null)
            {
                this._checkedListBox.Items.Clear();
                this._checkedListBox.Items.AddRange(items.ToArray());
            }
        }
        public NewCheckedListBoxValidator(CheckedListBox checkedListBox, Dictionary<ushort, string> items)
        {
            this._currentStruct = new T();
            this._items = items;
            this._dictionary = true;
            this._checkedListBox = checkedListBox;
            if (items != null)
            {
                this._checkedListBox.Items.Clear();
                this._checkedListBox.Items.AddRange(items.Values.ToArray());
            }
        }
        #endregion

        public object Get()
        {
            bool[] bits;
            if (_dictionary)
            {
                // The array spans up to the largest key, so keys {0, 2, 5} give 6 bits, and bits
                // with no list item stay false.
                int count = this._items.Keys.Max() + 1;
                bits = new bool[count];
                for (int i = 0; i < this._checkedListBox.Items.Count; i++)
                {
                    var str = this._checkedListBox.Items[i].ToString();
                    var pair = this._items.FirstOrDefault(o => o.Value == str);
                    // Items whose text is not in the dictionary get a default pair with a null
                    // value and are skipped.
                    if (pair.Value != null)
                    {
                        bits[pair.Key] = this._checkedListBox.GetItemChecked(i);
                    }
                }
            }
            else
            {
                int count = this._checkedListBox.Items.Count;
                bits = new bool[count];
                for (int i = 0; i < count; i++)
                {
                    bits[i] = this._checkedListBox.GetItemChecked(i);
                }

            }
            // The same struct instance is updated and returned on every call.
            this._currentStruct.Bits = new System.Collections.BitArray(bits);
            return this._currentStruct;
        }
        public void Set(object data)
        {
            this._currentStruct = (T) data;
            var bits = this._currentStruct.Bits;

            if (_dictionary)
            {
                for (int i = 0; i < this._checkedListBox.Items.Count; i++)
                {
                    var strValue = this._checkedListBox.Items[i].ToString();
                    var pair = this._items.FirstOrDefault(o => o.Value == strValue);
                    // An item text missing from the dictionary yields the default pair, whose key
                    // is 0.
                    this._checkedListBox.SetItemChecked(i, bits[pair.Key]);
                }
            }
            else
            {
                for (int i = 0; i < this._checkedListBox.Items.Count; i++)
                {
                    // The incoming bit array needs at least as many bits as the list has items.
                    this._checkedListBox.SetItemChecked(i, bits[i]);
                }
            }
        }
        /// <summary>
        /// Clears the checks only; the stored struct keeps its bits until the next Get.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < this._checkedListBox.Items.Count; i++)
            {
                this._checkedListBox.SetItemChecked(i, false);
            }
        }
        public bool Check(out string message, bool write)
        {
            message = null;
            return true;
        }
        public bool CheckStruct(object data, bool write, bool visible) => true;
    }
}

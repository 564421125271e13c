/*
 * Describes a combo column tied to another column by index. It stores the item list as given, a
 * fresh ComboBoxValidateRule, the CONTROL_COMBO type and the SlaveColumn index, none of which can
 * change after construction.
 */
using System.Collections.Generic;
using SYREDOR.Forms.ValidatingClasses.Rules.ComboBox;

namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    public class ColumnInfoComboControl : IColumnInfo, IDataInfo
    {
        private readonly bool[] _enabled;
        private readonly List<string> _items;

        public ColumnInfoComboControl(List<string> items, int slaveCol, params bool[] enabled)
        {
            _enabled = enabled;
            _items = items;
            ColumnType = ColumnsType.CONTROL_COMBO;
            SlaveColumn = slaveCol;
            Rule = new ComboBoxValidateRule();
        }

        public bool[] Enabled
        {
            get { return this._enabled; }
        }

        /// <summary>
        /// Column index passed in as slaveCol. This class only stores it.
        /// </summary>
        public int SlaveColumn { get; private set; }
        
        public ColumnsType ColumnType { get; private set; }

        public List<string> Items
        {
            get { return this._items; }
        }

        public IValidatingRule Rule { get; private set; }
    }
}

/*
 * Describes a combo column whose allowed values come from a list of strings, and each instance
 * gets its own ComboBoxValidateRule. A list is stored as given. A dictionary's values are copied
 * into a new list in enumeration order, and its keys are dropped.
 */
using System.Collections.Generic;
using SYREDOR.Forms.ValidatingClasses.Rules.ComboBox;

namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    public class ColumnInfoCombo : IColumnInfo, IDataInfo
    {
        /// <summary>
        /// Because enabled follows an optional parameter, callers that pass enabled flags must also
        /// pass a column type explicitly.
        /// </summary>
        public ColumnInfoCombo(List<string> items, ColumnsType columnsType = ColumnsType.COMBO, params bool[] enabled)
        {
            Enabled = enabled;
            Items = items;
            ColumnType = columnsType;
            Rule = new ComboBoxValidateRule();
        }

        public ColumnInfoCombo(Dictionary<ushort,string> items, params bool[] enabled)
        {
            Rule = new ComboBoxValidateRule();
            Enabled = enabled;
            Items = new List<string>();
            foreach (var item in items)
            {
                Items.Add(item.Value);
            }
            ColumnType = ColumnsType.COMBO;
        }

        public bool[] Enabled { get; }
        public ColumnsType ColumnType { get; }
        public List<string> Items { get; }
        public IValidatingRule Rule { get; }
    }
}

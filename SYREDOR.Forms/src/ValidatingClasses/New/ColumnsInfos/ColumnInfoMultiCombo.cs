/*
 * Describes a column for several combo boxes that share one list of items. It stores the list as
 * given, the enabled flags, the MULTI_COMBO type and a fresh ComboBoxValidateRule, none of which
 * can change afterwards.
 */
using System.Collections.Generic;
using SYREDOR.Forms.ValidatingClasses.Rules.ComboBox;

namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    public class ColumnInfoMultiCombo : IColumnInfo, IDataInfo
    {
        public ColumnInfoMultiCombo(List<string> items, params bool[] enabled)
        {
            Items = items;
            Enabled = enabled;
            ColumnType = ColumnsType.MULTI_COMBO;
            Rule = new ComboBoxValidateRule();
        }

        public bool[] Enabled { get; }
        public ColumnsType ColumnType { get; }
        public List<string> Items { get; }
        public IValidatingRule Rule { get; }
    }
}

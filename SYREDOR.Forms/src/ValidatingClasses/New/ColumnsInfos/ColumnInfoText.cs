/*
 * Describes a text column checked by a single fixed rule. ColumnType is always TEXT and Items is
 * always null. Rule and Enabled return exactly what the constructor received, and passing no flags
 * gives an empty array.
 */
using System.Collections.Generic;

namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    public class ColumnInfoText : IColumnInfo, IDataInfo
    {
        private readonly bool[] _enabled;
        private readonly IValidatingRule _rule;


        public bool[] Enabled
        {
            get { return this._enabled; }
        }

        public ColumnInfoText(IValidatingRule rule, params bool[] enabled)
        {
            _rule = rule;
            _enabled = enabled;
        }

        public List<string> Items { get { return null; } }

        public IValidatingRule Rule
        {
            get { return this._rule; }
        }

        public ColumnsType ColumnType { get { return ColumnsType.TEXT; } }
    }
}

/*
 * Describes a text column whose rule is computed from a DataGridView. Each read of Rule passes the
 * grid given to the constructor into the stored delegate, so the result can differ between reads
 * as the grid changes. The type is TEXT, Items is null, and Enabled returns the given flags.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    public class ColumnInfoTextDgvDependent : IColumnInfo, IDataInfo
    {
        private readonly bool[] _enabled;
        private Func<DataGridView, IValidatingRule> _getRule;
        private DataGridView _dgv;

        public ColumnInfoTextDgvDependent(Func<DataGridView,IValidatingRule> getRule, DataGridView dgv, params bool[] enabled)
        {
            _enabled = enabled;
            _getRule = getRule;
            _dgv = dgv;
        }

        public bool[] Enabled
        {
            get { return this._enabled; }
        }
        public List<string> Items { get { return null; } }
        public IValidatingRule Rule
        {
            get { return this._getRule(_dgv); }
        }
        public ColumnsType ColumnType { get { return ColumnsType.TEXT; } }
    }
}

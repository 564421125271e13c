/*
 * Describes a text column whose rule is chosen at the moment it is needed. Every read of Rule
 * calls the stored delegate, so changes in whatever the delegate consults take effect on the next
 * check. The type is TEXT and Items is null.
 */
using System;
using System.Collections.Generic;

namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    public class ColumnInfoTextDependent : IColumnInfo, IDataInfo
    {
        private readonly bool[] _enabled;
        private Func<IValidatingRule> _getRule;

        public ColumnInfoTextDependent(Func<IValidatingRule> getRule, params bool[] enabled)
        {
            _enabled = enabled;
            _getRule = getRule;
        }

        public bool[] Enabled
        {
            get { return this._enabled; }
        }
        public List<string> Items { get { return null; } }
        public IValidatingRule Rule
        {
            get { return this._getRule(); }
        }
        public ColumnsType ColumnType { get{ return ColumnsType.TEXT;} }
    }
}

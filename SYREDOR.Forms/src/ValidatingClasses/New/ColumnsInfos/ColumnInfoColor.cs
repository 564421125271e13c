/*
 * Describes a colour column. The type is always COLOR, Items and Rule are always null, and Enabled
 * returns the flags array passed to the constructor, which is empty when no flags are given.
 */
namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    public class ColumnInfoColor : IColumnInfo, IDataInfo
    {
        private readonly bool[] _enabled;

        public ColumnInfoColor(params bool[] enabled)
        {
            _enabled = enabled;
        }

        public bool[] Enabled
        {
            get { return this._enabled; }
        }

        public ColumnsType ColumnType
        {
            get { return ColumnsType.COLOR; }
        }

        public System.Collections.Generic.List<string> Items
        {
            get { return null; }
        }

        public IValidatingRule Rule
        {
            get { return null; }
        }
    }
}

/*
 * Describes combo columns whose items depend on a value from another column. MasterColumn holds
 * that column's index, and SelectedMasterString holds the value that items are looked up with.
 */
using System;
using System.Collections.Generic;
using SYREDOR.Forms.ValidatingClasses.Rules.ComboBox;

namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    public class ColumnInfoComboDependent : IColumnInfo, IDataInfo
    {
        /// <summary>
        /// Called on every read of Items, and nothing is cached.
        /// </summary>
        private readonly Func<string, List<string>> _items;

        public ColumnInfoComboDependent(Func<string, List<string>> items, int masterCol, params bool[] enabled)
        {
            Enabled = enabled;
            _items = items;
            MasterColumn = masterCol;
            ColumnType = ColumnsType.DEPENDENT_COMBO;
            Rule = new ComboBoxValidateRule();
        }

        public bool[] Enabled { get; }
        public int MasterColumn { get; private set; }
        /// <summary>
        /// Must be set before reading Items to get the items for the right value. Until it is set,
        /// the delegate receives null.
        /// </summary>
        public string SelectedMasterString { get; set; }

        public ColumnsType ColumnType { get; private set; }
        /// <summary>
        /// Example: if SelectedMasterString is "A", Items returns whatever the delegate gives for
        /// "A", as a new result on each read.
        /// </summary>
        public List<string> Items => _items.Invoke(this.SelectedMasterString);

        public IValidatingRule Rule { get; private set; }
    }

    /// <summary>
    /// Same lookup as the base class, but the delegate returns items keyed by ushort.
    /// </summary>
    public class ColumnInfoDictionaryComboDependent : ColumnInfoComboDependent
    {
        private readonly Func<string, Dictionary<ushort,string>> _items;

        /// <summary>
        /// Items here hides the base property rather than overriding it. Through a base or
        /// interface reference, the base property gives the dictionary's values.
        /// </summary>
        public ColumnInfoDictionaryComboDependent(Func<string, Dictionary<ushort,string>> items, int masterCol, params bool[] enabled) : base(master => new List<string>(items(master).Values), masterCol, enabled)
        {
            _items = items;
        }

        /// <summary>
        /// Calls the dictionary delegate with SelectedMasterString on each read, just as the base
        /// property does.
        /// </summary>
        public new Dictionary<ushort,string> Items => _items.Invoke(this.SelectedMasterString);
    }


}

/*
 * Holds reflection data for one layout: a size, fields ordered by their LayoutAttribute,
 * properties ordered by their BindingPropertyAttribute, and a list of ignored integers.
 */
using System.Collections.Generic;
using System.Reflection;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Forms.ValidatingClasses.New
{
    public class InitData
    {
        /// <summary>
        /// The -1 initializer is always overwritten, because the only constructor assigns size.
        /// </summary>
        private readonly int _size = -1;
        private readonly SortedDictionary<LayoutAttribute, FieldInfo> _fields;
        private SortedDictionary<BindingPropertyAttribute, PropertyInfo> _properties;
        private List<int> _ignored;

        public InitData(int size, SortedDictionary<LayoutAttribute, FieldInfo> fields,
            SortedDictionary<BindingPropertyAttribute, PropertyInfo> properties, List<int> ignored)
        {
            // The collections are kept by reference, so later changes by the caller show through
            // the getters.
            _size = size;
            _fields = fields;
            _properties = properties;
            _ignored = ignored;
        }

        public int Size => _size;

        public SortedDictionary<LayoutAttribute, FieldInfo> Fields => _fields;

        public SortedDictionary<BindingPropertyAttribute, PropertyInfo> Properties => _properties;

        public List<int> Ignored => _ignored;
    }
}

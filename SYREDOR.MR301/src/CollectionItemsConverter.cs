using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using SYREDOR.MBServer;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Раскрывает в таблице свойств коллекцию уставок (реле, индикаторы, защиты) по её элементам, чтобы
    /// их свойства правились на месте: стандартный редактор коллекций в Mono на них не открывается.
    /// </summary>
    public class CollectionItemsConverter : RussianExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            object[] items = ((IEnumerable)value).Cast<object>().ToArray();
            return new PropertyDescriptorCollection(items.Select((item, i) => (PropertyDescriptor)new ItemDescriptor(value.GetType(), item, i)).ToArray());
        }

        /// <summary>
        /// Элемент коллекции по его номеру; подпись - имя элемента или его тип с номером
        /// </summary>
        private class ItemDescriptor : PropertyDescriptor
        {
            private readonly Type _collectionType;
            private readonly Type _itemType;
            private readonly int _index;
            private readonly string _displayName;

            public ItemDescriptor(Type collectionType, object item, int index)
                : base("Item" + index, new Attribute[] { new TypeConverterAttribute(typeof(RussianExpandableObjectConverter)) })
            {
                this._collectionType = collectionType;
                this._itemType = item.GetType();
                this._index = index;
                string name = this._itemType.GetProperty("Name")?.GetValue(item, null) as string;
                this._displayName = string.IsNullOrEmpty(name) ? item + " " + (index + 1) : name;
            }

            public override string DisplayName
            {
                get { return this._displayName; }
            }

            public override Type ComponentType
            {
                get { return this._collectionType; }
            }

            public override Type PropertyType
            {
                get { return this._itemType; }
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override object GetValue(object component)
            {
                return ((IEnumerable)component).Cast<object>().ElementAt(this._index);
            }

            public override void SetValue(object component, object value)
            {
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}

using System;

namespace SYREDOR.Devices.Structures.Attributes
{
    /// <summary>
    /// Поле структуры в памяти устройства. Index - порядковый номер поля (не адрес): поля
    /// укладываются в слова по возрастанию номера. Count - число элементов массива, Ignore -
    /// поле занимает свои слова, но не привязывается к элементам формы.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LayoutAttribute : Attribute, IComparable
    {
        public LayoutAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; }

        public int Count { get; set; }

        public bool Ignore { get; set; }

        public int CompareTo(object obj) => Index.CompareTo(((LayoutAttribute)obj).Index);
    }

    /// <summary>
    /// Свойство структуры, привязываемое к элементу формы; Index - его номер по порядку
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BindingPropertyAttribute : Attribute, IComparable
    {
        public BindingPropertyAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; }

        public int CompareTo(object obj) => Index.CompareTo(((BindingPropertyAttribute)obj).Index);
    }
}

using System;
using System.ComponentModel;
using System.Globalization;

namespace SYREDOR.MBServer
{
    /// <summary>
    /// Показывает логическое значение как "Есть"/"Нет"
    /// </summary>
    public class BooleanTypeConverter : BooleanConverter
    {
        private const string YES = "Есть";
        private const string NO = "Нет";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool b)
                return b ? YES : NO;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string s && (s == YES || s == NO))
                return s == YES;
            return base.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
            new StandardValuesCollection(new[] { true, false });
    }

    /// <summary>
    /// Раскрываемый объект, показываемый в таблице свойств без имени типа
    /// </summary>
    public class RussianExpandableObjectConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using Unicon.Common.Connection;

namespace SYREDOR.Forms.Old
{
    /// <summary>
    /// Показывает набор битов в таблице свойств строкой "0"/"1" (бит 0 слева) вместо имени типа.
    /// </summary>
    public class RussianObjectConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is BitArray bits)
            {
                return Common.BitsToString(bits);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

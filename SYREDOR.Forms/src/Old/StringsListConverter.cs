using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SYREDOR.Forms.Old
{
    /// <summary>
    /// Выпадающий список значений строкового свойства устройства. Списки лежат в статическом классе
    /// Strings сборки устройства (свойства List&lt;string&gt; с именами listNames); если имён несколько,
    /// берётся первый список, содержащий текущее значение свойства. Свойство не строкового типа
    /// редактируется обычным преобразователем своего типа.
    /// </summary>
    public abstract class StringsListConverter : StringConverter
    {
        private readonly string[] _listNames;

        protected StringsListConverter(params string[] listNames)
        {
            this._listNames = listNames;
        }

        protected virtual List<string> GetList(ITypeDescriptorContext context)
        {
            Type strings = context.Instance.GetType().Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == "Strings" && t.IsAbstract && t.IsSealed);
            if (strings == null)
            {
                return new List<string>();
            }
            List<List<string>> lists = this._listNames
                .Select(n => strings.GetProperty(n, BindingFlags.Public | BindingFlags.Static)?.GetValue(null, null) as List<string>)
                .Where(l => l != null)
                .ToList();
            object current = context.PropertyDescriptor.GetValue(context.Instance);
            return lists.FirstOrDefault(l => l.Contains(current as string)) ?? lists.FirstOrDefault() ?? new List<string>();
        }

        private static bool IsString(ITypeDescriptorContext context)
        {
            return context?.PropertyDescriptor == null || context.PropertyDescriptor.PropertyType == typeof(string);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return context?.Instance != null && IsString(context);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(this.GetList(context));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!IsString(context))
            {
                return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType).ConvertFrom(context, culture, value);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary> Номера входных логических сигналов (Strings.Logic). </summary>
    public class LogicTypeConverter : StringsListConverter
    {
        public LogicTypeConverter() : base("Logic") { }
    }

    /// <summary> Запрещено/Разрешено (Strings.Forbidden). </summary>
    public class ForbiddenTypeConverter : StringsListConverter
    {
        public ForbiddenTypeConverter() : base("Forbidden") { }
    }

    /// <summary> Разрешено/Запрещено (Strings.Control). </summary>
    public class ControlTypeConverter : StringsListConverter
    {
        public ControlTypeConverter() : base("Control") { }
    }

    /// <summary> Режимы защит (Strings.Modes, Modes2) и конфигурация АПВ (Strings.Crat). </summary>
    public class ModeTypeConverter : StringsListConverter
    {
        public ModeTypeConverter() : base("Modes", "Modes2", "Crat") { }
    }

    /// <summary> Сигналы реле и индикаторов (Strings.All). </summary>
    public class AllSignalsTypeConverter : StringsListConverter
    {
        public AllSignalsTypeConverter() : base("All") { }
    }

    /// <summary> Входы внешних защит (Strings.ExternalDefense). </summary>
    public class ExternalDefensesTypeConverter : StringsListConverter
    {
        public ExternalDefensesTypeConverter() : base("ExternalDefense", "Logic") { }
    }

    /// <summary> Характеристика ступени (Strings.FeatureI). </summary>
    public class FeatureTypeConverter : StringsListConverter
    {
        public FeatureTypeConverter() : base("FeatureI") { }
    }

    /// <summary> Тип сигнала реле: блинкер или повторитель. </summary>
    public class BlinkerTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
            new StandardValuesCollection(new[] { "Блинкер", "Повторитель" });
    }
}

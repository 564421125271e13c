using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using SYREDOR.Devices.StructHelperClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Devices.Structures
{
    /// <summary>
    /// Структура памяти устройства: поля с атрибутом Layout по возрастанию номера, ushort - одно
    /// слово, int - два (младшее первым), вложенная структура - её размер, массив - Count элементов.
    /// </summary>
    public abstract class StructBase : IStruct, IStructInit
    {
        private static readonly Dictionary<Type, FieldInfo[]> LayoutCache = new Dictionary<Type, FieldInfo[]>();

        protected StructBase()
        {
            foreach (FieldInfo field in LayoutFields(GetType()))
            {
                int count = field.GetCustomAttribute<LayoutAttribute>().Count;
                if (field.FieldType.IsArray)
                {
                    Type element = field.FieldType.GetElementType();
                    Array array = Array.CreateInstance(element, count);
                    if (typeof(StructBase).IsAssignableFrom(element))
                        for (int i = 0; i < count; i++)
                            array.SetValue(Activator.CreateInstance(element), i);
                    field.SetValue(this, array);
                }
                else if (typeof(StructBase).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(this, Activator.CreateInstance(field.FieldType));
                }
            }
        }

        /// <summary>
        /// Свойства с атрибутом BindingProperty по его номеру
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public SortedDictionary<int, PropertyInfo> Properties
        {
            get
            {
                var properties = new SortedDictionary<int, PropertyInfo>();
                foreach (PropertyInfo property in GetType().GetProperties())
                {
                    var binding = property.GetCustomAttribute<BindingPropertyAttribute>();
                    if (binding != null)
                        properties[binding.Index] = property;
                }
                return properties;
            }
        }

        public StructInfo GetStructInfo(int slotLen)
        {
            int size = GetValues().Length;
            return new StructInfo { FullSize = (ushort)size, SlotsArray = size > slotLen };
        }

        public virtual object GetSlots(ushort start, bool slotArray, int slotLen) =>
            StructHelper.GetSlots(start, GetValues().Length, slotArray, slotLen);

        /// <summary>
        /// Заполняет поля из образа памяти: слово k = array[2k] | array[2k+1] &lt;&lt; 8
        /// </summary>
        public void InitStruct(byte[] array)
        {
            var words = new ushort[(array.Length + 1) / 2];
            Buffer.BlockCopy(array, 0, words, 0, array.Length);
            int position = 0;
            Read(words, ref position);
        }

        public ushort[] GetValues()
        {
            var words = new List<ushort>();
            Write(words);
            return words.ToArray();
        }

        public T Clone<T>() where T : StructBase
        {
            var copy = (StructBase)Activator.CreateInstance(GetType());
            copy.InitStruct(Unicon.Common.Connection.Common.TOBYTES(GetValues(), false));
            return (T)copy;
        }

        private void Read(ushort[] words, ref int position)
        {
            foreach (FieldInfo field in LayoutFields(GetType()))
            {
                if (field.FieldType.IsArray)
                {
                    var array = (Array)field.GetValue(this);
                    // Массив, заменённый массивом другой длины, снова занимает Count элементов.
                    int count = field.GetCustomAttribute<LayoutAttribute>().Count;
                    if (count > 0 && array.Length != count)
                    {
                        array = Array.CreateInstance(field.FieldType.GetElementType(), count);
                        field.SetValue(this, array);
                    }
                    for (int i = 0; i < array.Length; i++)
                        array.SetValue(ReadValue(field.FieldType.GetElementType(), array.GetValue(i), words, ref position), i);
                }
                else
                {
                    field.SetValue(this, ReadValue(field.FieldType, field.GetValue(this), words, ref position));
                }
            }
        }

        private static object ReadValue(Type type, object current, ushort[] words, ref int position)
        {
            ushort Next(ref int p)
            {
                ushort word = p < words.Length ? words[p] : (ushort)0;
                p++;
                return word;
            }
            if (type == typeof(ushort))
                return Next(ref position);
            if (type == typeof(int))
                return Next(ref position) | (Next(ref position) << 16);
            if (type == typeof(uint))
                return (uint)(Next(ref position) | (Next(ref position) << 16));
            var nested = (StructBase)current ?? (StructBase)Activator.CreateInstance(type);
            nested.Read(words, ref position);
            return nested;
        }

        private void Write(List<ushort> words)
        {
            foreach (FieldInfo field in LayoutFields(GetType()))
            {
                if (field.FieldType.IsArray)
                {
                    // Count элементов: короткий массив дополняется нулевыми, длинный обрезается.
                    var array = (Array)field.GetValue(this);
                    int count = field.GetCustomAttribute<LayoutAttribute>().Count;
                    for (int i = 0; i < (count > 0 ? count : array.Length); i++)
                        WriteValue(i < array.Length ? array.GetValue(i) : Activator.CreateInstance(field.FieldType.GetElementType()), words);
                }
                else
                    WriteValue(field.GetValue(this), words);
            }
        }

        private static void WriteValue(object value, List<ushort> words)
        {
            switch (value)
            {
                case ushort word:
                    words.Add(word);
                    break;
                case int number:
                    words.Add((ushort)number);
                    words.Add((ushort)(number >> 16));
                    break;
                case uint number:
                    words.Add((ushort)number);
                    words.Add((ushort)(number >> 16));
                    break;
                case StructBase nested:
                    nested.Write(words);
                    break;
            }
        }

        /// <summary>
        /// Поля с атрибутом Layout: сначала поля базовых классов, в каждом классе по номеру
        /// </summary>
        private static FieldInfo[] LayoutFields(Type type)
        {
            lock (LayoutCache)
            {
                if (LayoutCache.TryGetValue(type, out FieldInfo[] fields))
                    return fields;
                var hierarchy = new List<Type>();
                for (Type t = type; t != null && t != typeof(StructBase); t = t.BaseType)
                    hierarchy.Insert(0, t);
                fields = hierarchy.SelectMany(t => t
                        .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.GetCustomAttribute<LayoutAttribute>() != null)
                        .OrderBy(f => f.GetCustomAttribute<LayoutAttribute>().Index))
                    .ToArray();
                LayoutCache[type] = fields;
                return fields;
            }
        }
    }
}

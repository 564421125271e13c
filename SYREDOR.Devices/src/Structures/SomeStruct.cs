using System;
using SYREDOR.Devices.StructHelperClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Devices.Structures
{
    /// <summary>
    /// Область памяти произвольной длины: длина берётся из образа или из Values
    /// </summary>
    public class SomeStruct : IStruct, IStructInit
    {
        public ushort[] Values { get; set; } = new ushort[0];

        public StructInfo GetStructInfo(int slotLen) =>
            new StructInfo { FullSize = (ushort)Values.Length, SlotsArray = Values.Length > slotLen };

        public object GetSlots(ushort start, bool slotArray, int slotLen) =>
            StructHelper.GetSlots(start, Values.Length, slotArray, slotLen);

        public void InitStruct(byte[] array)
        {
            Values = new ushort[(array.Length + 1) / 2];
            Buffer.BlockCopy(array, 0, Values, 0, array.Length);
        }

        public ushort[] GetValues() => Values;
    }

    /// <summary>
    /// Одно слово памяти
    /// </summary>
    public class OneWordStruct : StructBase
    {
        [Layout(0)] private ushort _word;

        public ushort Word
        {
            get { return _word; }
            set { _word = value; }
        }
    }
}

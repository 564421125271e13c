using System;
using System.Runtime.InteropServices;

namespace SYREDOR.Devices.StructHelperClasses
{
    /// <summary>
    /// Размер и слоты структур в памяти устройства
    /// </summary>
    public static class StructHelper
    {
        /// <summary>Размер структуры с последовательной раскладкой (Marshal)</summary>
        public static StructInfo GetStructInfo(Type type, int slotLen)
        {
            int size = Marshal.SizeOf(type) / 2;
            return new StructInfo { FullSize = (ushort)size, SlotsArray = size > slotLen };
        }

        public static object GetSlots(ushort start, bool slotArray, Type type, int slotLen) =>
            GetSlots(start, Marshal.SizeOf(type) / 2, slotArray, slotLen);

        /// <summary>
        /// Один слот на всю длину или, если slotArray, массив слотов не длиннее slotLen слов
        /// </summary>
        public static object GetSlots(ushort start, int size, bool slotArray, int slotLen)
        {
            if (!slotArray)
                return size == 0 ? new Device.slot[0] : (object)new Device.slot(start, (ushort)(start + size));
            var slots = new Device.slot[(size + slotLen - 1) / slotLen];
            for (int i = 0; i < slots.Length; i++)
            {
                ushort from = (ushort)(start + i * slotLen);
                slots[i] = new Device.slot(from, (ushort)(from + Math.Min(slotLen, size - i * slotLen)));
            }
            return slots;
        }
    }
}

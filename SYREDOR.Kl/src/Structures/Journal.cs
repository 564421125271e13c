using System;
using System.Linq;
using SYREDOR.Devices.StructHelperClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Журнал: подряд идущие записи JournalRecord (13 слов каждая); число записей задаёт
    /// конструктор или длина образа в InitStruct.
    /// </summary>
    public class Journal : IStruct, IStructInit
    {
        public Journal() : this(0)
        {
        }

        public Journal(int records)
        {
            Records = new JournalRecord[records];
            for (int i = 0; i < records; i++)
            {
                Records[i] = new JournalRecord();
            }
        }

        public JournalRecord[] Records { get; private set; }

        public StructInfo GetStructInfo(int slotLen)
        {
            int size = GetValues().Length;
            return new StructInfo { FullSize = (ushort)size, SlotsArray = size > slotLen };
        }

        public object GetSlots(ushort start, bool slotArray, int slotLen)
        {
            return StructHelper.GetSlots(start, GetValues().Length, slotArray, slotLen);
        }

        public void InitStruct(byte[] array)
        {
            int recordBytes = new JournalRecord().GetValues().Length * 2;
            Records = new JournalRecord[array.Length / recordBytes];
            for (int i = 0; i < Records.Length; i++)
            {
                byte[] record = new byte[recordBytes];
                Array.Copy(array, i * recordBytes, record, 0, recordBytes);
                Records[i] = new JournalRecord();
                Records[i].InitStruct(record);
            }
        }

        public ushort[] GetValues()
        {
            return Records.SelectMany(record => record.GetValues()).ToArray();
        }
    }
}

/*
 * Holds a fixed block of 400 journal records, laid out byte-packed for marshalling. It fills them
 * from a raw byte buffer and flattens them back into a ushort sequence. InitStruct cuts the input
 * into consecutive record-sized slices in record order, and GetValues concatenates each record's
 * values in that same order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SYREDOR.Devices.StructHelperClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;

namespace SYREDOR.MDO.MdoJournal.Structures
{
    #region [Struct] 12 версия журнала [Non-Check]

    /// <summary>
    /// Журнал системы
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JournalStructV12 : IStruct, IStructInit
    {
        #region [Constants]

        /// <summary>
        /// Sets both the marshalled array length and the number of records InitStruct reads.
        /// </summary>
        public const int JOURNAL_RECORDS_COUNT = 400;

        #endregion [Constants]

        #region [Public field]

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = JOURNAL_RECORDS_COUNT)] public JournalRecordStruct[] records;

        #endregion [Public field]

        /// <summary>
        /// Возвращает или задает экземпляр структуры
        /// </summary>
        public JournalStructV12(bool a)
        {
            this.records = new JournalRecordStruct[JOURNAL_RECORDS_COUNT];
        }

        #region Члены IStruct

        public StructInfo GetStructInfo(int len)
        {
            return StructHelper.GetStructInfo(this.GetType(), 64);
        }

        #endregion

        #region Члены IStructSlot
        public object GetSlots(ushort start, bool slotArray, int slotLength)
        {
            return StructHelper.GetSlots(start, slotArray, this.GetType(), 64);
        }
        #endregion

        #region Члены IStructInit

        public void InitStruct(byte[] array)
        {
            // Replaces any existing records first, so a copy that fails below leaves earlier
            // records filled and later ones default.
            this.records = new JournalRecordStruct[JOURNAL_RECORDS_COUNT];
            byte[] buffer;
            int pos = 0;
            for (int i = 0; i < this.records.Length; i++)
            {
                buffer = new byte[Marshal.SizeOf(typeof(JournalRecordStruct))];
                // Throws if the array ends before this slice, so the input must hold at least 400
                // record sizes of bytes.
                Array.ConstrainedCopy(array, pos, buffer, 0, buffer.Length);
                this.records[i].InitStruct(buffer);
                pos += Marshal.SizeOf(typeof(JournalRecordStruct));
            }
        }

        #endregion Члены IStructInit

        #region Члены IStructValues

        public ushort[] GetValues()
        {
            List<ushort> list = new List<ushort>();
            for (int i = 0; i < this.records.Length; i++)
            {
                // Appends each record's values in index order.
                list.AddRange(this.records[i].GetValues());
            }
            return list.ToArray();
        }
        #endregion Члены IStructValues

    }

    #endregion [Struct] Журнал системы 12 версия
}

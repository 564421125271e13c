using System.Collections.Generic;
using SYREDOR.Devices;

namespace SYREDOR.Forms.Queries
{
    /// <summary>
    /// Разбиение на слоты для запросов устройств.
    /// </summary>
    public static class QueriesForm
    {
        /// <summary>
        /// Слоты по 64 слова, начиная с адреса start (см. HelperFunctions.SetSlots).
        /// </summary>
        public static List<Device.slot> SetSlots(ushort[] values, ushort start)
        {
            return HelperFunctions.SetSlots(values, start);
        }
    }
}

/*
 * Holds the module request count as one word that StructBase fills from device memory by its
 * Layout offset, and gives it to the display through one read-write property.
 */
using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;

namespace SYREDOR.Kl.Structures.IntermediateStructures
{
    public class QueryCount : StructBase
    {
        #region [Private fields]

        /// <summary>
        /// A single word at offset 0. KlDevice maps it at register 4120.
        /// </summary>
        [Layout(0)] private ushort _countNumber;

        #endregion [Private fields]

        [DisplayName("Количество запросов")]
        public ushort CountNumber
        {
            get { return _countNumber; }
            // The setter changes only this object's field; nothing in this class sends the new
            // value to the device.
            set { _countNumber = value; }
        }
    }
}

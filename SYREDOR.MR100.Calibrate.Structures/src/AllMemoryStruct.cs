/*
 * Holds an 80-word ushort block laid out from offset 0, which Data reads and replaces.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR100.Calibrate.Structures
{
    /// <summary>
    /// Состояние платы.
    /// </summary>
    public class AllMemoryStruct:StructBase
    {
        /// <summary>
        /// Структура данных.
        /// </summary>
        [Layout(0, Count = 80)] 
        private ushort[] _mass;

        public ushort[] Data
        {
            get { return this._mass; }
            set
            {
                // Copies exactly 80 values into a fresh array; a null or shorter source throws,
                // and extra values are dropped.
                this._mass = new ushort[80];
                System.Array.ConstrainedCopy(value, 0, this._mass, 0, 80);
            }
        }
    }
}

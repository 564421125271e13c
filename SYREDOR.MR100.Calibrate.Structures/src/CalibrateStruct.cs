using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR100.Calibrate.Structures
{
    /// <summary>
    /// Калибровка
    /// </summary>
    public class CalibrateStruct : StructBase
    {
        /// <summary>
        /// Массив структур калибровки
        /// </summary>
        [Layout(0, Count = 5)] private FactorStruct[] _factors; 

        public FactorStruct[] Factors
        {
            get { return this._factors; }
            // Stores the caller's array as given, without checking its length against the
            // five-entry layout.
            set { this._factors = value; }
        }

        /// <summary>
        /// Each of the five slots holds its own copy of FactorStruct.Default.
        /// </summary>
        public static readonly CalibrateStruct Default = new CalibrateStruct() 
        { 
            _factors = new[]
            {
                FactorStruct.Default.Clone<FactorStruct>(),
                FactorStruct.Default.Clone<FactorStruct>(),
                FactorStruct.Default.Clone<FactorStruct>(),
                FactorStruct.Default.Clone<FactorStruct>(),
                FactorStruct.Default.Clone<FactorStruct>(),
            } 
        };

    }
}

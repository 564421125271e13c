/*
 * Holds one calibration factor set: three ushort words, B, A and Pa, at layout positions 0, 1 and
 * 2, plus a shared default and an indexed text form.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR100.Calibrate.Structures
{
    /// <summary>
    /// Настройки калибровки
    /// </summary>
    public class FactorStruct : StructBase
    {
        [Layout(0)] private ushort _b;
        [Layout(1)] private ushort _a;
        [Layout(2)] private ushort _pa;

        #region Properties

        public ushort B
        {
            get { return this._b; }
            set { this._b = value; }
        }


        public ushort A
        {
            get { return this._a; }
            set { this._a = value; }
        }


        public ushort Pa
        {
            get { return this._pa; }
            set { this._pa = value; }
        }
        #endregion Properties

        /// <summary>
        /// This is a single writable static instance, so callers that need their own copy clone it.
        /// </summary>
        public static FactorStruct Default = new FactorStruct() {_a = 32768, _b = 0, _pa = 1};

        public string ToString(int index)
        {
            // The index is printed one-based: ToString(0) on the default gives "B1 = 0; A1 = 8000,
            // 32768; Pa1 = 1".
            return string.Format("B{3} = {0:X}; A{3} = {1:X4}, {1}; Pa{3} = {2:X}", this.B, this.A, this.Pa, index+1);
        }
    }
}

using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.MeasuringClasses;

namespace SYREDOR.MR5.v70.Configuration.Structures.MeasuringTransformer
{
    /// <summary>
    /// Measuring transformers: primary currents of the CT and the zero-sequence CT (A), then the VT
    /// and zero-sequence VT ratios (bit 15 selects a multiplier of 1000).
    /// </summary>
    public class MeasureTransStructV70 : StructBase
    {
        [Layout(0)] private ushort _tt;
        [Layout(1)] private ushort _ttnp;
        [Layout(2)] private ushort _tn;
        [Layout(3)] private ushort _tnnp;

        public ushort Tt => this._tt;
        public ushort Ttnp => this._ttnp;
        public double Tn => ValuesConverterCommon.GetKthFull(this._tn);
        public double Tnnp => ValuesConverterCommon.GetKthFull(this._tnnp);
    }
}

using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR5.v70.Oscilloscope.Structures
{
    /// <summary>
    /// Number of the oscillogram page to read.
    /// </summary>
    public class SetOscStartPageStruct : StructBase
    {
        [Layout(0)] private ushort _pageIndex;

        public ushort PageIndex
        {
            get { return this._pageIndex; }
            set { this._pageIndex = value; }
        }
    }
}

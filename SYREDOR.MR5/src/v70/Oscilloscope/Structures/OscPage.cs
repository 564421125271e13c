using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MR5.v70.Oscilloscope.Structures
{
    /// <summary>
    /// One oscillogram page of 1024 words.
    /// </summary>
    public class OscPage : StructBase
    {
        [Layout(0, Count = 1024)] private ushort[] _words;

        /// <summary>
        /// A copy of the words: the page loader keeps each page while the next one is read into
        /// this same structure.
        /// </summary>
        public ushort[] Words => (ushort[])this._words.Clone();
    }
}

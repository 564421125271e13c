using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Калибровка гистерезиса: 4 слова (0x1503-0x1506, до выводимого значения в 0x1507)
    /// </summary>
    public class GisterezisExtConfig : StructBase
    {
        [Layout(0, Count = 4)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Конфигурация аналогового канала: 3 слова (0x1500-0x1502, до гистерезиса в 0x1503)
    /// </summary>
    public class AnalogExtConfig : StructBase
    {
        [Layout(0, Count = 3)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

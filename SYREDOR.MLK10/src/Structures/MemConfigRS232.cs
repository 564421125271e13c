using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.MLK10.Structures
{
    /// <summary>
    /// Конфигурация RS-232: 8 слов (0x1000-0x1007, до RS-485 в 0x1008)
    /// </summary>
    public class MemConfigRS232 : StructBase
    {
        [Layout(0, Count = 8)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

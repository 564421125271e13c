using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Конфигурация RS-485: 8 слов (0x1008-0x100F, до конфигурации часов в 0x1010)
    /// </summary>
    public class MemConfigRS485 : StructBase
    {
        [Layout(0, Count = 8)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

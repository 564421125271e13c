using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Конфигурация часов: 8 слов (0x1010-0x1017, до количества запросов в 0x1018)
    /// </summary>
    public class NewClockConfig : StructBase
    {
        [Layout(0, Count = 8)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Синхронизация времени: 8 слов с 0x1520, как у конфигурации часов в 0x1010
    /// </summary>
    public class ClockConfig : StructBase
    {
        [Layout(0, Count = 8)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// ОЗУ ввода-вывода МЛК 1.х: 16 слов (0x0800-0x080F, до часов в 0x0810)
    /// </summary>
    public class UIORam : StructBase
    {
        [Layout(0, Count = 16)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

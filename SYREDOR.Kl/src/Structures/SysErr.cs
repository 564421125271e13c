using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Системные ошибки: 8 слов с 0x0848 (граница области в файлах не названа)
    /// </summary>
    public class SysErr : StructBase
    {
        [Layout(0, Count = 8)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

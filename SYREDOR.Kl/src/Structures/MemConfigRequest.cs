using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Запросы к модулям: 64 слова (один слот) с 0x101C; число записей в файлах не названо
    /// </summary>
    public class MemConfigRequest : StructBase
    {
        [Layout(0, Count = 64)] private ushort[] _words;

        [DisplayName("Слова")]
        public ushort[] Words
        {
            get { return _words; }
        }
    }
}

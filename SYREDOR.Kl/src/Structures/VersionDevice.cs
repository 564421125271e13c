using System.ComponentModel;
using System.Text;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using Unicon.Common.Connection;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Версия прошивки, устройства и загрузчика: 24 слова с 0x1F00, та же область, что читает
    /// LoadVersion; три строки ASCII по 8 слов, первый символ в младшем байте слова.
    /// </summary>
    public class VersionDevice : StructBase
    {
        [Layout(0, Count = 8)] private ushort[] _firmware;
        [Layout(1, Count = 8)] private ushort[] _device;
        [Layout(2, Count = 8)] private ushort[] _loader;

        [DisplayName("Прошивка")]
        public string Firmware
        {
            get { return ToText(_firmware); }
        }

        [DisplayName("Устройство")]
        public string Device
        {
            get { return ToText(_device); }
        }

        [DisplayName("Загрузчик")]
        public string Loader
        {
            get { return ToText(_loader); }
        }

        private static string ToText(ushort[] words)
        {
            return Encoding.ASCII.GetString(Common.TOBYTES(words, false)).TrimEnd('\0', ' ');
        }
    }
}

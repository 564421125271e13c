using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using Unicon.Common.Connection;

namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// Часы реального времени: 16 слов (0x0810-0x081F, до регистров логической программы в 0x0820).
    /// Первые три слова упакованы так же, как отметка времени в записях журналов (слова 6-8 записи):
    /// день и месяц, год и секунды, час и минута, младший байт первым.
    /// </summary>
    public class Clock : StructBase
    {
        [Layout(0)] private ushort _date;
        [Layout(1)] private ushort _year;
        [Layout(2)] private ushort _time;
        [Layout(3, Count = 13)] private ushort[] _reserve;

        [DisplayName("День")]
        public byte Day
        {
            get { return Common.LOBYTE(_date); }
            set { _date = Common.TOWORD(Common.HIBYTE(_date), value); }
        }

        [DisplayName("Месяц")]
        public byte Month
        {
            get { return Common.HIBYTE(_date); }
            set { _date = Common.TOWORD(value, Common.LOBYTE(_date)); }
        }

        [DisplayName("Год (две цифры)")]
        public byte Year
        {
            get { return Common.LOBYTE(_year); }
            set { _year = Common.TOWORD(Common.HIBYTE(_year), value); }
        }

        [DisplayName("Час")]
        public byte Hour
        {
            get { return Common.LOBYTE(_time); }
            set { _time = Common.TOWORD(Common.HIBYTE(_time), value); }
        }

        [DisplayName("Минута")]
        public byte Minute
        {
            get { return Common.HIBYTE(_time); }
            set { _time = Common.TOWORD(value, Common.LOBYTE(_time)); }
        }

        [DisplayName("Секунда")]
        public byte Second
        {
            get { return Common.HIBYTE(_year); }
            set { _year = Common.TOWORD(value, Common.LOBYTE(_year)); }
        }
    }
}

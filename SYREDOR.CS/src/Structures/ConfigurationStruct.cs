using System.ComponentModel;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.CS.Structures
{
    /// <summary>
    /// Конфигурация ТЦС100: 768 слов с адреса 0x300 в порядке образа, который строит CS.Deserialize
    /// </summary>
    public class ConfigurationStruct : StructBase
    {
        [Layout(0, Count = 64)] private ushort[] _discret1;   //0x300
        [Layout(1, Count = 64)] private ushort[] _discret2;   //0x340
        [Layout(2, Count = 64)] private ushort[] _discret3;   //0x380
        [Layout(3, Count = 64)] private ushort[] _discret4;   //0x3C0
        [Layout(4, Count = 256)] private ushort[] _relay;     //0x400
        [Layout(5, Count = 32)] private ushort[] _kis;        //0x500
        [Layout(6, Count = 64)] private ushort[] _commutation;//0x520
        [Layout(7, Count = 64)] private ushort[] _blocking;   //0x560
        [Layout(8, Count = 96, Ignore = true)] private ushort[] _reserve; //0x5A0

        [DisplayName("Дискрет_конфиг1")]
        public ushort[] Discret1 { get { return this._discret1; } set { this._discret1 = value; } }

        [DisplayName("Дискрет_конфиг2")]
        public ushort[] Discret2 { get { return this._discret2; } set { this._discret2 = value; } }

        [DisplayName("Дискрет_конфиг3")]
        public ushort[] Discret3 { get { return this._discret3; } set { this._discret3 = value; } }

        [DisplayName("Дискрет_конфиг4")]
        public ushort[] Discret4 { get { return this._discret4; } set { this._discret4 = value; } }

        [DisplayName("Реле")]
        public ushort[] Relay { get { return this._relay; } set { this._relay = value; } }

        [DisplayName("Кис_конфиг")]
        public ushort[] Kis { get { return this._kis; } set { this._kis = value; } }

        [DisplayName("Коммутация")]
        public ushort[] Commutation { get { return this._commutation; } set { this._commutation = value; } }

        [DisplayName("Блокировки")]
        public ushort[] Blocking { get { return this._blocking; } set { this._blocking = value; } }
    }

    /// <summary>
    /// Конфигурация ТЦС100 версий 8.1.00 и выше: тот же образ 768 слов с адреса 0x300
    /// </summary>
    public class ConfigurationStructNew : ConfigurationStruct
    {
    }
}

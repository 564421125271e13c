using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SYREDOR.Framework.BinFileGraphics
{
    /// <summary>
    /// Класс для сериализации
    /// </summary>
    /// 
    [XmlRoot("B")]
    [Serializable]
    public class TypeString
    {
        /// <summary>
        /// Id
        /// </summary>
        [XmlIgnore]
        public ushort Id { get; set; }

        /// <summary>
        /// количество "ушорт"
        /// </summary>
        [XmlIgnore]
        public ushort Count { get; set; }
        
        /// <summary>
        /// смещение от начала "блока" 3ЕЕ до начала первой строки "блока" 3ЕB
        /// </summary>
        [XmlIgnore]
        public int Offset { get; set; }

        /// <summary>
        /// страница, которую собираемся забить в саб-меню
        /// </summary>
        [XmlIgnore]
        public UInt32 AddressSubMenu { get; set; }

        [XmlElement("SubAddress")]
        public string AddressSubMenuHexByte => (this.AddressSubMenu * 2).ToString("X");

        /// <summary>
        /// Резерв
        /// </summary>
        [XmlIgnore]
        public byte[] Reserv { get; set; }

        /// <summary>
        /// Позиция блока в блоке IDM
        /// </summary>
        [XmlIgnore]
        public int PositionInBlockIDM { get; set; }

        [XmlElement("Id")]
        public string IdHex => this.Id.ToString("X");

        [XmlElement("Offset")]
        public string OffsetHex => this.Offset.ToString("X");
        /// <summary>
        /// Отображаемое смещение
        /// </summary>
        [XmlElement("OffsetInFile")]
        public string OffsetHexByte => (this.Offset * 2).ToString("X");

        [XmlElement("Parameter")]
        public byte Value { get; set; }

        /// <summary>
        /// Тексты
        /// </summary>
        [XmlElement("Text")]
        public List<TypeText> Texts { get; set; }

        /// <summary>
        /// Списки
        /// </summary>
        [XmlElement("List")]
        public List<TypeList> Lists { get; set; }

        /// <summary>
        /// Числа
        /// </summary>
        [XmlElement("Number")]
        public List<TypeNumber> Numbers { get; set; }

        /// <summary>
        /// Меню
        /// </summary>
        [XmlIgnore]
        public TypeMenu Menu { get; set; }

        /// <summary>
        /// The three lists are created empty so that records can be added without null checks.
        /// </summary>
        public TypeString()
        {
            this.Texts = new List<TypeText>();
            this.Lists = new List<TypeList>();
            this.Numbers = new List<TypeNumber>();
        }

    }
}

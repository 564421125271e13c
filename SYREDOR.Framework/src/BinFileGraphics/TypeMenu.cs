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

    [XmlRoot("Menu")]
    [Serializable]
    public class TypeMenu
    {
        /// <summary>
        /// Id
        /// </summary>
        [XmlIgnore]
        public ushort Id
        {
            get;
            set;
        }

        /// <summary>
        /// количество строк
        /// </summary>
        [XmlIgnore]
        public ushort StringsCount { get; set; }

        /// <summary>
        /// смещение от начала "блока" 3ЕЕ до начала первой строки "блока" 3ЕB
        /// </summary>
        [XmlIgnore]
        public int Offset {  get; set; }

        /// <summary>
        /// команда
        /// </summary>
        [XmlIgnore]
        public ushort Command { get; set; }

        /// <summary>
        /// главное ли меню
        /// </summary>
        [XmlIgnore]
        public ushort Type { get; set; }

        /// <summary>
        /// Резерв
        /// </summary>
        [XmlIgnore]
        public byte[] Reserv { get; set; }

        /// <summary>
        /// Строки
        /// </summary>
        [XmlElement("IDB")]
        public List<TypeString> Strings {  get; set; }
        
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

        /// <summary>
        /// Strings starts empty so that GetValues can add to it straight away.
        /// </summary>
        public TypeMenu()
        {
            this.Strings = new List<TypeString>();
        }

    }
}

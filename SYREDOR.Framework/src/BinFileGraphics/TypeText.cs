using System.Xml;
using System.Xml.Serialization;

namespace SYREDOR.Framework.BinFileGraphics
{
    /// <summary>
    /// Класс для сериализации
    /// </summary>
    /// 
    [XmlRoot("Text")]
    public class TypeText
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
        /// размер блока "ушорт" (=8)
        /// </summary>
        [XmlIgnore]
        public ushort Size
        {
            get;
            set;
        }

        /// <summary>
        /// смещение от начала блока 1B до начала блока 3EC, размер блока
        /// </summary>
        [XmlIgnore]
        public int Offset
        {
            get;
            // Offset is counted in ushorts, and OffsetInFile below doubles it to bytes.
            set;
        }

        /// <summary>
        /// Количество "ушорт" текста
        /// </summary>
        [XmlIgnore]
        public ushort Count
        {
            get;
            // For menu texts this is the even-rounded character count, as BlockIDM writes it: 18
            // for a command line and 20 for a title.
            set;
        }

        /// <summary>
        /// Позиция (обычно 0, иногда - 1)
        /// </summary>
        [XmlIgnore]
        public ushort Position
        {
            get;
            // BlockIDM writes 0 for title texts and 1 for command lines.
            set;
        }

        /// <summary>
        /// Количество отображаемых символов
        /// </summary>
        [XmlIgnore]
        public ushort ShowCount
        {
            get;
            // This is the unpadded length, so it can be one less than Count.
            set;
        }

        /// <summary>
        /// Резерв
        /// </summary>
        [XmlIgnore]
        public byte[] Reserv
        {
            get;
            set;
        }

        /// <summary>
        /// Отображаемый Id
        /// </summary>
        [XmlElement("Id", IsNullable = false)]
        public string IdHex => this.Id.ToString("X");

        /// <summary>
        /// Отображаемое смещение
        /// </summary>
        [XmlElement("Offset", IsNullable = false)]
        public string OffsetHex => this.Offset.ToString("X");

        /// <summary>
        /// Отображаемое смещение
        /// </summary>
        [XmlElement("OffsetInFile", IsNullable = false)]
        public string OffsetHexByte => (this.Offset * 2).ToString("X");

        /// <summary>
        /// Позиция в файле
        /// </summary>
        [XmlIgnore]
        public int PositionInFile { get; set; }

        /// <summary>
        /// Позиция в блоке IDM
        /// </summary>
        [XmlIgnore]
        public int PositionInBlockIDM { get; set; }

        /// <summary>
        /// Текст
        /// </summary>
        [XmlElement("Text", IsNullable = false)]
        public string Text { get; set; }
    }
}

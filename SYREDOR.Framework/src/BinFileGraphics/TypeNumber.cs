using System.Xml;
using System.Xml.Serialization;

namespace SYREDOR.Framework.BinFileGraphics
{
    /// <summary>
    /// Класс для сериализации
    /// </summary>
    /// 
    [XmlRoot("Number")]
    public class TypeNumber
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
        /// смещение между представлением данных в ОЗУ
        /// </summary>
        [XmlIgnore]
        public int OffsetData
        {
            get;
            // BlockIDM sets values of 4, 6, 8 and so on, rising by 2 per number.
            set;
        }

        /// <summary>
        /// Позиция (обычно 0, иногда - 1)
        /// </summary>
        [XmlIgnore]
        public ushort Position
        {
            get;
            set;
        }

        /// <summary>
        /// Для каких команд показать данную строчку (обычно - 0, у нас не используется)
        /// </summary>
        [XmlIgnore]
        public ushort Property
        {
            get;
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
        /// Значение
        /// </summary>
        [XmlIgnore]
        public double Value
        {
            get;
            // BlockIDM never sets this value, so it keeps its default.
            set;
        }

        /// <summary>
        /// Позиция в блоке IDM
        /// </summary>
        [XmlIgnore]
        public int PositionInBlockIDM { get; set; }

        /// <summary>
        /// Позиция в файле
        /// </summary>
        [XmlIgnore]
        public int PositionInFile
        {
            get;
            set;
        }

        /// <summary>
        /// Отображаемый Id
        /// </summary>
        [XmlElement("Id")]
        public string IdHex => this.Id.ToString("X");
    }
}

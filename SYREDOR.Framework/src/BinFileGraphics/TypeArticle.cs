using System;
using System.Xml;
using System.Xml.Serialization;

namespace SYREDOR.Framework.BinFileGraphics
{
    /// <summary>
    /// Класс для сериализации
    /// </summary>
    /// 
    [Serializable]
    [XmlRoot("Article")]
    public class TypeArticle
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
        /// размер в "ушортах"
        /// </summary>
        [XmlIgnore]
        public ushort Size
        {
            get; 
            set;
        }

        /// <summary>
        /// Смещение в "ушортах" от начала "блока" юаровня до окончания "блока 3E9"
        /// </summary>
        [XmlIgnore]
        public int Offset
        {
            get;
            set;
        }

        /// <summary>
        /// Текст
        /// </summary>
        [XmlIgnore]
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Позиция в блоке IDM
        /// </summary>
        [XmlIgnore]
        public int PositionInBlockIDM { get; set; }

        /// <summary>
        /// Позиция блока в файле (байт)
        /// </summary>
        [XmlIgnore]
        public int PositionInFile
        {
            get;
            set;
        }

        [XmlElement("Id", IsNullable = false)]
        public string IdHex { get { return this.Id.ToString("X"); } set { this.Id = Convert.ToUInt16(value, 16); } }
        [XmlElement("Offset", IsNullable = false)]
        public string OffsetHex { get { return this.Offset.ToString("X"); } set { this.Offset = Convert.ToInt32(value, 16); } }
        /// <summary>
        /// Отображаемое смещение
        /// </summary>
        [XmlElement("OffsetInFile", IsNullable = false)]
        public string OffsetHexByte { get { return (this.Offset * 2).ToString("X"); } set { } }
    }
}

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
    [XmlRoot("List")]
    [Serializable]
    public class TypeList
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
        /// размер в "ушортах" = 12
        /// </summary>
        [XmlIgnore]
        public ushort Size
        {
            get;
            set;
        }

        /// <summary>
        /// смещение от начала "блока" 01 до начала "блока" 3ED
        /// </summary>
        [XmlIgnore]
        public int Offset
        {
            get;
            set;
        }

        /// <summary>
        /// смещение данных от начала "блока" 01 до начала "блока" данных вне блока
        /// </summary>
        [XmlIgnore]
        public int OffsetData
        {
            get;
            // This value is copied from the diagram data and is not shifted by the block offset.
            set;
        }

        /// <summary>
        /// маска
        /// </summary>
        [XmlIgnore]
        public ushort Mask
        {
            get;
            set;
        }

        /// <summary>
        /// количество в "ушортах"
        /// </summary>
        [XmlIgnore]
        public ushort Count
        {
            get;
            // Count multiplied by StringSize, then halved, is how many ushorts the list data
            // takes, which sets where the next list's offset starts.
            set;
        }

        /// <summary>
        /// длина в байтах
        /// </summary>
        [XmlIgnore]
        public ushort StringSize
        {
            get;
            set;
        }

        /// <summary>
        /// позиция
        /// </summary>
        [XmlIgnore]
        public ushort Position
        {
            get;
            set;
        }

        /// <summary>
        /// свойство
        /// </summary>
        [XmlIgnore]
        public ushort Property
        {
            get;
            set;
        }

        /// <summary>
        /// резерв
        /// </summary>
        [XmlIgnore]
        public byte[] Reserv
        {
            get;
            set;
        }

        /// <summary>
        /// Отображаемый ID
        /// </summary>
        [XmlElement("Id")]
        public string IdHex => this.Id.ToString("X");

        /// <summary>
        /// Отображаемое смещение
        /// </summary>
        [XmlElement("Offset")]
        public string OffsetHex => this.Offset.ToString("X");

        /// <summary>
        /// Отображаемое смещение
        /// </summary>
        [XmlElement("OffsetInFile")]
        public string OffsetHexByte => (this.Offset * 2).ToString("X");

        [XmlElement("Value")]
        public List<string> Items { get; set; }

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
            // A byte position in the file, unlike Offset, which is counted in ushorts.
            set;
        }
    }
}

using SYREDOR.NShape;

namespace SYREDOR.Framework.BinFileGraphics
{
    /// <summary>
    /// Структура IDG
    /// </summary>
    public class BlockIDG
    {
        /// <summary>
        /// Id
        /// </summary>
        public ushort Id
        {
            get;
            set;
        }

        /// <summary>
        /// размер блока в байтах
        /// </summary>
        public int BlockSize
        {
            get;
            set;
        }


        /// <summary>
        /// Элемент
        /// </summary>
        public Element Elements
        {
            get;
            set;
        }


        /// <summary>
        /// Резерв
        /// </summary>
        public byte[] Reserv
        {
            get;
            set;
        }

        /// <summary>
        /// Количество страниц диаграммы
        /// </summary>
        public ushort Diagramm
        {
            get;
            set;
        }

        /// <summary>
        /// Байты цветов
        /// </summary>
        public byte[] Bytes
        {
            get;
            set;
        }

        /// <summary>
        /// Позиция в файле
        /// </summary>
        public int PositionInFile { get; set; }

        /// <summary>
        /// Отображаемый ID
        /// </summary>
        public string IdHex => this.Id.ToString("X");

        public BlockIDG()
        {
            // Elements is created here because GetValues fills it in place and does not replace
            // it.
            this.Elements = new Element();
        }

        public BlockIDG GetValues(IShapeCollection shapeCollection, DiagramInformation info)
        {
            // Only one diagram page is handled here, so the Id is always 0x200.
            int countPages = 1;
            this.Id = (ushort)(0x200 + countPages - 1);

            // Each shape takes 16 bytes, and 8 more shape slots are counted when a colour file
            // exists; for example, 10 shapes with colours give 18 * 16 + 16 = 304 bytes.
            this.BlockSize = (shapeCollection.Count + (info.FileColorsExist ? 8 : 0)) * 16 + 6 + 10;

            this.Elements.GetValues(shapeCollection, info, countPages);
            // The reserve is 10 bytes, which matches the 10 included in BlockSize above.
            this.Reserv = new byte[10];

            return this;
        }
    }
}

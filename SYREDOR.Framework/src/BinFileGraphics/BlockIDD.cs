/*
 * Records the id and size of every entry in the bin file's four block lists, then pads the block
 * so its length is a multiple of 16. Its file position comes from the header block's static size,
 * and it stores its own doubled size in a static property the same way.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SYREDOR.Framework.BinFileGraphics
{
    public class BlockIDD
    {
        public BlockIDD()
        {
            this.IDM = new Dictionary<ushort, int>();
            this.IDG = new Dictionary<ushort, int>();
            this.IDT = new Dictionary<ushort, int>();
            this.IDE = new Dictionary<ushort, int>();
        }

        #region Поля

        [XmlIgnore]
        public static int BLOCK_SIZE { get; private set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public ushort Id { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int BlockSize { get; set; }

        [XmlIgnore]
        public Dictionary<ushort, int> IDM { get; set; }

        [XmlIgnore]
        public Dictionary<ushort, int> IDG { get; set; }

        [XmlIgnore]
        public Dictionary<ushort, int> IDT { get; set; }

        [XmlIgnore]
        public Dictionary<ushort, int> IDE { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public byte[] Reserv { get; set; }
        #region Свойства

        [XmlIgnore]
        public string PositionInFile
        {
            // Hex of BlockGM.BLOCK_SIZE, so 128 gives "80"; the result is "0" until
            // BlockGM.GetValues runs.
            get { return BlockGM.BLOCK_SIZE.ToString("X"); }
        }

        [XmlIgnore]
        public string IdHex
        {
            get { return this.Id.ToString("X"); }
        }
        #endregion
        #endregion

        #region Методы
        public void GetValues(BinFileStruct binFile)
        {
            this.Id = 100;
            // Add throws on a repeated Id, and on a repeat call over the same file, because the
            // tables are never cleared.
            foreach (BlockIDM blockIDM in binFile.IDM)
            {
                this.IDM.Add(blockIDM.Id, blockIDM.BlockSize);
            }
            foreach (BlockIDG blockIDG in binFile.IDG)
            {
                this.IDG.Add(blockIDG.Id, blockIDG.BlockSize);
            }
            foreach (BlockIDT blockIDT in binFile.IDT)
            {
                this.IDT.Add(blockIDT.Id, blockIDT.BlockSize);
            }
            foreach (BlockIDE blockIDE in binFile.IDE)
            {
                this.IDE.Add(blockIDE.Id, blockIDE.BlockSize);
            }


            // Six fixed bytes plus six per entry, padded to the next multiple of 16: 3 entries
            // give 24 bytes, so 8 pad bytes bring the size to 32; content that is already aligned,
            // such as 7 entries at 48 bytes, gets a full 16 pad bytes.
            this.Reserv = new byte[16 - (6 + this.IDM.Count * 6 + this.IDG.Count * 6 + this.IDE.Count * 6 + this.IDT.Count * 6) % 16];

            this.BlockSize = 6 + this.IDM.Count * 6 + this.IDG.Count * 6 + this.IDE.Count * 6 + this.IDT.Count * 6 + this.Reserv.Length;
            BLOCK_SIZE = this.BlockSize * 2;
        }
        #endregion
    }
}

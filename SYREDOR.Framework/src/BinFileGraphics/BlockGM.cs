/*
 * Fills a fixed header block with a two-letter marker, a size of 64, sixteen zero reserve bytes
 * and version text, and exposes the text fields as decoded strings for display. GetValues also
 * stores twice the size in the static BLOCK_SIZE. BlockIDD reads that value as its own file
 * position, so this call must come first.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using SYREDOR.Devices;

namespace SYREDOR.Framework.BinFileGraphics
{
    public class BlockGM
    {
        /// <summary>
        /// Shared by all instances and set only by GetValues, so it stays 0 until that method runs.
        /// </summary>
        [XmlIgnore]
        public static int BLOCK_SIZE { get; private set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public byte[] Gm { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public ushort BlockSize { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public byte[] Reserv { get; set; }       
       
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public byte[] Version { get; set; }

        #region Свойства

        [XmlIgnore]
        public string GmString
        {
            get
            {
                return Encoding.Default.GetString(this.Gm);
            }
        }
        [XmlIgnore]
        public string VersionString 
        {
            get { return Encoding.Default.GetString(this.Version); }
        }
        [XmlIgnore]
        public string PositionInFile 
        {
            get { return "0"; }
        }

        #endregion

        #region Методы
        public void GetValues(Device device)
        {
            this.Gm = Encoding.UTF8.GetBytes("GM");
            this.BlockSize = 64;
            this.Reserv = new byte[16];
            this.Version = Encoding.UTF8.GetBytes("MR7   GRAPHICS MENU VER. 00001 SUBVER. 00001");
            BLOCK_SIZE = BlockSize * 2;
        }
        #endregion
    }
}

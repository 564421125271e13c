/*
 * Builds and checks the header at the start of a logic program image: a magic word, zeroed fields,
 * a byte count and a device-specific ASCII text packed two bytes per word. GenerateBin writes it
 * when compiling. CheckHeader validates an image read from a device and returns how many words the
 * reader must skip to reach the first block. The text depends on deviceName and deviceVersion,
 * which the constructor sets before computing the size.
 */
using System;
using System.Text;
using System.IO;
using VELLATEC.HelperClasses;
using Unicon.Common.Connection;

namespace VELLATEC.UDZT
{
    class HeaderInstruction:InstructionsBase
    {        
        public HeaderInstruction(string sName, string device, double vers):base(sName)
        {
            deviceName = device;
            deviceVersion = vers;

            _aouthdrByte = System.Text.Encoding.ASCII.GetBytes(AoutHeader);
            // Ten fixed words plus one word per two text bytes; the 44-byte texts give 32 words,
            // while an unknown device gets an empty text and 10 words.
            _blockSize = 10 + (ushort)(_aouthdrByte.Length / 2);
        }

        public override ushort[] GenerateBin(MemManager mm)
        {
            ushort[] bin = new ushort[_blockSize];
            bin[0] = MagicNumber; //magic number (1234)
            bin[1] = 0; //file
            bin[2] = 0; //memory text size
            bin[3] = 0; //memory data size
            bin[4] = 0; //memory BSS size
            bin[5] = 0; //entry address
            bin[6] = 0; //reserved1
            bin[7] = 0; //reserved2
            bin[8] = (ushort)_aouthdrByte.Length; //additional header
            bin[9] = 0; 

            for (int i = 0; i < bin[8] / 2; i++)
            {
                // Each word is built from bytes 2i+1 and 2i in that argument order. CheckHeader
                // unpacks with TOBYTES, and the two must agree for its text comparison to pass.
                bin[10 + i] = Common.TOWORD(_aouthdrByte[2 * i + 1], _aouthdrByte[2 * i]);
            }
            return bin;
        }

        /// <summary>
        /// Throws InvalidDataException when the first word is not the magic number or the embedded
        /// text differs from this device's text. Otherwise returns this header's word count, which
        /// the reader uses as the offset of the first block.
        /// </summary>
        public int CheckHeader(ushort[] bin)
        {
            if(bin[0] != MagicNumber)
                throw new InvalidDataException("В устройстве отсутствует логическая программа");
            // The byte count in word 8 decides how many text words follow the ten fixed ones.
            ushort[] temp = new ushort[bin[8] / 2];
            Array.ConstrainedCopy(bin, 10, temp, 0, temp.Length);
            byte[] tempByte = Common.TOBYTES(temp, false);
            string  tempStr = System.Text.Encoding.ASCII.GetString(tempByte);
            if (tempStr!= AoutHeader)
                throw new InvalidDataException("Несовпадение заголовка файла логической программы");
            return _blockSize;
        }

        public override int GetBinSize()
        {
            return _memObject.Size;
        }

        public override void Locate(ref MemManager mm)
        {
            _memObject = mm.Allocate(MEMTYPE.CODE, _blockSize,segmentName + "_" + instructionName);
        }
        #region Constants
        
        public const string HeaderMr801 = "MR801 LOGIKA PROG VER. 00001 SUBVER. 00001  ";
        public const string HeaderMr76X = "MR76X LOGIKA PROG VER. 00001 SUBVER. 00001  ";
        public const string HeaderMr90X = "MR90X LOGIKA PROG VER. 00001 SUBVER. 00001  ";
        public const string HeaderMr801Dvg = "MR801DVG LOG PROG VER. 00001 SUBVER. 00001  ";

        private const ushort MagicNumber = 1234;

        private byte[] _aouthdrByte;
        private int _blockSize;

        private string AoutHeader
        {
            get
            {
                if (deviceName.ToUpper() == "MR801")
                {
                    return HeaderMr801;
                }
                else if (deviceName.ToUpper() == "MR901" || deviceName.ToUpper() == "MR902")
                {
                    return HeaderMr90X;
                }
                else if (deviceName.ToUpper() == "MR762" || deviceName.ToUpper() == "MR763")
                {
                    return HeaderMr76X;
                }
                else if(deviceName.ToUpper() == "MR761")
                {
                    // MR761 from version 2.01 uses the 76X text with its SUBVER field changed to
                    // 00002.
                    return (deviceVersion >= 2.01) ? HeaderMr76X.Replace("SUBVER. 00001", "SUBVER. 00002") : HeaderMr76X;
                }
                else if (deviceName.ToUpper() == "MR801DVG")
                {
                    return HeaderMr801Dvg;
                }
                else
                    return string.Empty;
            }
        }
        #endregion
    }
}

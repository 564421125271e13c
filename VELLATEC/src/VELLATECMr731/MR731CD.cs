/*
 * Drives the compilation of schematics into one fixed-size program image. Sources are added to a
 * root ProjectInstruction. Make then adds header and exit instructions and lets the tree allocate
 * through the shared MemManager. It generates the binary and pads it into a 4096-word image whose
 * last word carries a CRC. ResetCompiller clears both the tree and the memory manager, so state
 * from an earlier build does not carry over, and UpdateVol pushes a word buffer into the memory
 * manager before refreshing the instructions.
 */
using System;
using System.Collections.Generic;

using VELLATEC.HelperClasses;


namespace VELLATEC.VELLATECMr731
{
    public class MR731CD
    {

        ProjectInstruction project;
        MemManager _memManager;

        /// <summary>
        /// Word count of the last generated program, set by Make even when the image is rejected as
        /// too large.
        /// </summary>
        public int binarysize;

        public MR731CD()
        {
            project = new ProjectInstruction("ROOTSEG");
            _memManager = new MemManager();
            project.InstructionInit("MR731 BSBGL PROJECT");
        }

        /// <summary>
        /// Adds the header and exit instructions, allocates memory, then generates code; an image
        /// longer than 4095 words (the last one holds the checksum) yields an empty array.
        /// </summary>
        public ushort[] Make(double version)
        {
            project.AddHeaderAndExitInstruction(version);
            project.Locate(ref _memManager);

            ushort[] resBuff = new ushort[4096];

            ushort[] buff = project.GenerateBin(_memManager);

            binarysize= project.GetBinSize();

            // Word 4095 is reserved for the CRC, so up to 4095 program words fit; unused words
            // stay zero.
            if (buff.Length > resBuff.Length - 1)//размер бинарника больше допустимого?
            {
                return new ushort[0];
            }
            else
            {
                buff.CopyTo(resBuff, 0);

                //calc crc значащих слов
                byte[] bb = new byte[(resBuff.Length) * 2];
                if (resBuff.Length > 0)
                {
                    // Words are split into bytes low byte first, so 0xABCD becomes 0xCD, 0xAB. The
                    // CRC covers every byte except the last two, which means the whole image
                    // except the still-zero CRC word.
                    int j = 0;
                    for (; j < resBuff.Length * 2; j += 2)
                    {
                        bb[j] = (byte)(resBuff[j / 2] & 0xFF);
                        bb[j + 1] = (byte)((resBuff[j / 2] >> 8) & 0xFF);
                    }

                    // The CRC is stored with its bytes swapped, so a CRC of 0x1234 is written as
                    // the word 0x3412.
                    ushort CRC = Unicon.Common.Connection.CRC16.CalcCrcFast(bb, (ushort)(bb.Length - 2));
                    bb[bb.Length - 1] = (byte)((byte)CRC & 0xFF);
                    bb[bb.Length - 2] = (byte)((byte)(CRC >> 8) & 0xFF);

                    //лишнее слово для двойного байта
                    resBuff[resBuff.Length - 1] = (ushort)((ushort)((CRC >> 8) & 0xFF) + (ushort)((CRC << 8) & 0xFF00));
                }

                return resBuff;
            }
        }

        public void AddSource(string name,SchematicSystem doc)
        {
            project.AddInstruction(name,doc);
        }

        public void ResetCompiller()
        {
            project.Clear();
            _memManager.Clear();
        }

        public int GetRamRequired()
        {
            // RAM needed is the highest used address plus one, so a highest address of 0x00FF
            // gives 256.
            return _memManager.GetMaxRamAddress()+1;
        }

        public int GetRomRequired()
        {
            return project.GetBinSize();
        }

        public void UpdateVol(ushort[] buff)
        {
            // The buffer reaches the memory manager before the instruction tree is walked.
            _memManager.UpdateVol(buff);
            project.UpdateValue();
        }
    }
}

/*
 * Compiles one or more schematics into a fixed 1024-word flash image. The constructor picks one of
 * two project trees by device name, and AddSource appends a schematic to that tree. Make lays out
 * memory through the shared MemManager, collects the code words, pads them to 1024, stamps a CRC
 * in the last word and writes the byte form to a file. ResetCompiller empties both the tree and
 * the memory manager. DiskretUpdateVol pushes values read from the device into the located
 * variables, so it relies on Make having run since the last reset.
 */
using VELLATEC.HelperClasses;
using VELLATEC.СompilationScheme.Instructions;
using System;
using System.Collections.Generic;

namespace VELLATEC.СompilationScheme.Compilers
{
    public class Compiler
    {
        /// <summary>
        /// The constructor creates exactly one of project and projectV2, and every method branches
        /// on which one is non-null.
        /// </summary>
        private DiskretProjectInstruction project;
        private DiskretProjectInstructionV2 projectV2;
        /// <summary>
        /// Shared by Locate, GenerateBin and DiskretUpdateVol, so its layout must match the tree it
        /// was built from; ResetCompiller clears it together with the tree.
        /// </summary>
        private MemManager _memManager;
        /// <summary>
        /// Word count of the generated code from the last Make, before padding to 1024 words.
        /// </summary>
        public int Binarysize
        {
            get;
            set;

        }
        
        public Compiler(string deviceName)
            {
            // Only the exact string "MR5" selects the V2 tree, which uses the device name as its
            // segment name; any other name gets the first tree under "ROOTSEG".
            if(deviceName == "MR5")
            {
                projectV2 = new DiskretProjectInstructionV2(deviceName);
                projectV2.InstructionInit(string.Format("{0} BSBGL PROJECT", deviceName));
            }
            else
            {
                project = new DiskretProjectInstruction("ROOTSEG");
                project.InstructionInit(string.Format("{0} BSBGL PROJECT", deviceName));
            }
            _memManager = new MemManager();
        }
        
        public UInt16[] Make()
        {
            UInt16[] FlashBuff = new UInt16[1024];
            UInt16[] buff;
            if (project != null)
            {
                // Locate must come before GenerateBin because blocks resolve pin names to
                // addresses through the objects it allocates.
                project.Locate(ref _memManager);
                buff = project.GenerateBin(_memManager);
                Binarysize = project.GetBinSize();
            }
            else if(projectV2 != null)
            {
                projectV2.Locate(ref _memManager);
                buff = projectV2.GenerateBin(_memManager);
                Binarysize = projectV2.GetBinSize();
            }
            else return new ushort[0];
            // Code larger than 1023 words (the last one holds the checksum) yields an empty array,
            // and no file is written.
            if(buff.Length > FlashBuff.Length - 1)
            {
                return new ushort[0];
            }
            // Words past the generated code stay zero.
            buff.CopyTo(FlashBuff, 0);
            Byte[] tbuff = new Byte[2048];
            if(FlashBuff.Length != 0)
            {
                // Each word is stored low byte first, e.g. 0x1234 becomes the bytes 0x34, 0x12.
                for (int i = 0; i < FlashBuff.Length * 2; i += 2)
                {
                    tbuff[i] = (byte)(FlashBuff[i / 2]);
                    tbuff[i + 1] = (byte)(FlashBuff[i / 2] >> 8);
                }
                // The CRC is computed with a length of 2046, leaving out the last two bytes, where
                // it is then stored high byte first.
                ushort crc = Unicon.Common.Connection.CRC16.CalcCrcFast(tbuff, tbuff.Length - 2);
                tbuff[tbuff.Length - 1] = (byte)(crc & 0x00FF);
                tbuff[tbuff.Length - 2] = (byte)(crc >>8);
                // The flash word holds the same CRC byte-swapped so its little-endian bytes match
                // the file: for CRC 0x1234 the file ends 0x12, 0x34 and the word is 0x3412.
                FlashBuff[FlashBuff.Length - 1] = (UInt16)(((UInt16)((UInt16)(crc >>8) & 0xFF)) + ((UInt16)((UInt16)(crc << 8)&0xFF00)));
                
            }

            
            if(project != null)project.SaveLogicInFile(tbuff,_memManager);
            if (projectV2 != null) projectV2.SaveLogicInFile(tbuff, _memManager);
            return FlashBuff;
        }
        //------------------------------------------------
        public void AddSource(string name, SchematicSystem doc)
        {
            if (projectV2 != null) projectV2.AddInstruction(name, doc);
            else project.AddInstruction(name, doc);
        }
        //----------------------------------------
        public void ResetCompiller()
        {
            if (projectV2 != null) projectV2.Clear();
            else project.Clear();
            _memManager.Clear();
        }
        //----------------------------------------
        public int GetRamRequired()
        {
            // If the highest RAM address is 9, this returns 10.
            return _memManager.GetMaxRamAddress() + 1;
        }
        //----------------------------------------
        public void DiskretUpdateVol(UInt16[] buff)
        {
            // Rewrites the caller's array in place: every 0x80 becomes 0x01 before the values
            // reach the memory manager.
            for(int i = 0; i < buff.Length; i++)
            {
                if (buff[i] == 0x80) buff[i] = 0x01;
            }
           _memManager.DiskretUpdateVol(buff);
            // Each variable then copies its memory value back into the schematic.
            if (projectV2 != null) projectV2.UpdateValue();
            else project.UpdateValue();
        }


    }
}

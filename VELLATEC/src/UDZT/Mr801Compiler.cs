/*
 * Public entry point that compiles schematics into a device program image. Sources are added to a
 * root ProjectInstruction. Make adds the header and exit, places memory through the shared
 * MemManager, and returns a 4096-word image whose last word carries a CRC16. SaveLogicInFile
 * writes the listing and the byte image, UpdateVol feeds a memory snapshot back through the tree
 * to the schematics, and ResetCompiller empties both the project and the memory manager for a
 * fresh build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VELLATEC.HelperClasses;
using Unicon.Common.Connection;

namespace VELLATEC.UDZT
{
    public class Mr801Compiler
    {
        private ProjectInstruction _project;
        private MemManager _memManager;
        private int _binarysize;
        private string _device;
        private double _vers;
        /// <summary>
        /// Number of program words from the last successful Make, not counting the padding up to
        /// 4096.
        /// </summary>
        public int BinarySize => _binarysize;

        public Mr801Compiler(string device, double vers)
        {
            _project = new ProjectInstruction("ROOTSEG");
            _memManager = new MemManager();
            _device = device;
            _vers = vers;
            _project.InstructionInit(device, " BSBGL PROJECT");
        }

        public ushort[] Make()
        {
            _project.AddHeaderAndExitInstruction(_device, _vers);
            // Addresses are taken from the manager as it stands; ResetCompiller clears it.
            _project.Locate(ref _memManager);
            ushort[] temp = new ushort[4096];
            ushort[] temp2 = _project.GenerateBin(_memManager);
            // A program longer than 4095 words (the last one holds the CRC) gives an empty array
            // instead of being cut short; callers should check its length.
            if (temp2.Length > temp.Length - 1)
            {
                return new ushort[0];
            }

            temp2.CopyTo(temp, 0);
            _binarysize = _project.GetBinSize();
            // CalcCrc writes the CRC into the last word of temp in place. The byte array it
            // returns is not used here.
            CalcCrc(temp);
            return temp;
        }
       public void SetSchemeOnBin(SchematicSystem scheme, ushort[] bin, string deviceConfig = "")
        {
            // Loads a schematic from an existing binary image, as opposed to AddSource, which
            // compiles a schematic.
            _project.AddInstruction(scheme, bin, _device, _vers,deviceConfig);
        }

        public void AddSource(string name, SchematicSystem doc)
        {
            _project.AddInstruction(name, doc);
        }

        public void ResetCompiller()
        {
            _project.Clear();
            _memManager.Clear();
        }

        public int GetRamRequired()
        {
            // Returns one more than the highest address in use, so a maximum address of 0x01FF
            // needs 512 words.
            return _memManager.GetMaxRamAddress() + 1;
        }

        public void UpdateVol(ushort[] buff)
        {
            // Memory is updated first, so the instructions read the new values when UpdateValue
            // runs.
            _memManager.UpdateVol(buff);
            _project.UpdateValue();
        }


        public void SaveLogicInFile(string filePath)
        {
            try
            {
                // Memory is placed again from scratch here, so the addresses in the listing and the
                // .bin come from this call.
                _memManager.Clear();
                _project.Locate(ref _memManager);
                string strAsm = _project.GenerateAsm(_memManager);
                using (StreamWriter objWriter = new StreamWriter(filePath))
                {
                    objWriter.Write(strAsm);
                }

                ushort[] temp = new ushort[4096];
                ushort[] temp2 = _project.GenerateBin(_memManager);
                // An oversized program leaves the listing written but writes no .bin file.
                if (temp2.Length > temp.Length - 1)
                {
                    return;
                }

                temp2.CopyTo(temp, 0);
                byte[] s = CalcCrc(temp);
                // Replace changes every ".asm" in the path. If the path has none, the .bin goes to
                // the same path and replaces the listing just written.
                filePath = filePath.Replace(".asm", ".bin");
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    fs.Write(s, 0, s.Length);
                }
            }
            catch (Exception e)
            {
                // Any failure, including an I/O error, is rethrown as InvalidDataException
                // carrying only the message, so the original exception type and stack are lost.
                throw new InvalidDataException(e.Message);
            }
        }
        
        private byte[] CalcCrc(ushort[] programmBinary)
        {
            // An empty array gives null and is left unchanged.
            if (programmBinary.Length == 0) return null;
            byte[] test = Unicon.Common.Connection.Common.TOBYTES(programmBinary, false);
            // The CRC covers every byte except the last two, which hold it: 4096 words become 8192
            // bytes, and the CRC is taken over 8190 of them.
            ushort crc16 = CRC16.CalcCrcFast(test, test.Length - 2);
            test[test.Length - 1] = (byte)(crc16 & 0xFF);
            test[test.Length - 2] = (byte)(crc16 >> 8);
            // The word gets the two CRC bytes swapped: a CRC of 0x1234 is stored as the word
            // 0x3412, while the byte array ends with 0x12 followed by 0x34.
            programmBinary[programmBinary.Length - 1] = (ushort)((((crc16 >> 8) & 0xFF) + (((crc16 << 8) & 0xFF00))));
            return test;
        }
    }
}

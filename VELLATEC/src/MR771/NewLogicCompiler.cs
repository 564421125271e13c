/*
 * Drives compilation of a logic project into a fixed 4096-word image. Sources are added with
 * AddSource. Make then appends the header and exit blocks, places the project in memory, generates
 * the binary and rejects any image that would reach the CRC word. It stores a CRC in the last word
 * and writes logic.asm and logic.bin beside the executable. ResetCompiller clears both the project
 * and the memory manager.
 */
using System;
using System.Collections.Generic;
using VELLATEC.HelperClasses;
using Unicon.Common.Connection;
using System.IO;
using System.Windows.Forms;

namespace VELLATEC.MR771
{
	public class NewLogicCompiler
	{
		private ProjectInstruction _project;
		private MemManager _memManager;
		private int _binarysize;
		public NewLogicCompiler(string devName)
		{
			_project = new ProjectInstruction("ROOTSEG");
			_memManager = new MemManager();
			_project.InstructionInit($"{devName}PRJ");
		}
		public int Binarysize => _binarysize;
		public UInt16[] Make(string devName, double version)
		{
			_project.AddHeaderAndExitInstruction(devName, version);
			// Locate must run before GenerateBin, because blocks look up their addresses in the
			// memory manager that Locate fills.
			_project.Locate(ref _memManager);
			// Words past the program stay zero and are still covered by the CRC.
			UInt16[] buff = new UInt16[4096];
			UInt16[] programmBinary = _project.GenerateBin(_memManager);
			_binarysize = _project.GetBinSize();
			// A program that does not fit beside the CRC word returns an empty array and writes no
			// files.
			if (programmBinary.Length > buff.Length - 1)
			{
				return new UInt16[0]; ;
			}

			programmBinary.CopyTo(buff, 0);
			UInt16[] result = buff;
			// CalcCrc also writes the CRC into the last word of buff, so the returned result
			// carries it.
			byte[] tbuff = CalcCrc(buff);
			SaveLogicInFile(tbuff);
			return result;
		}

		void SaveLogicInFile(byte[] tbuff)
		{
			string outputFileName = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "logic.asm";

			try
			{
				string asmCode = _project.GenerateAsm(_memManager);
				using (StreamWriter sw = new StreamWriter(outputFileName))
				{
					sw.Write(asmCode);
				}
				outputFileName = outputFileName.Replace(".asm", ".bin");
				using (FileStream fs = new FileStream(outputFileName, FileMode.Create))
				{
					fs.Write(tbuff, 0, (int)tbuff.Length);
				}
			}
			catch (Exception ex)
			{
				// Any failure while writing either file surfaces as InvalidDataException carrying
				// only the original message.
				throw new InvalidDataException(ex.Message);
			}
		}

		byte[] CalcCrc(UInt16[] programmBinary)
		{
			if (programmBinary.Length == 0)
				return null;

			byte[] tbuff = Common.TOBYTES(programmBinary, false);
			// The CRC covers every byte except the last two, so a 4096-word image gives 8192
			// bytes, of which 8190 are checked.
			UInt16 tcrc = CRC16.CalcCrcFast(tbuff, (tbuff.Length - 2));
			// In the byte array the high CRC byte comes first. The word gets the two bytes
			// swapped, so a CRC of 0x1234 is stored as the word 0x3412.
			tbuff[tbuff.Length - 1] = (byte)(tcrc & 0xFF);
			tbuff[tbuff.Length - 2] = (byte)(tcrc >> 8);
			programmBinary[programmBinary.Length - 1] = (UInt16)((((tcrc >> 8) & 255) + ((tcrc << 8) & 0xFF00)) & 0xFFFF);
			return tbuff;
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

		/// <summary>
		/// This is one more than the highest RAM address the memory manager reports.
		/// </summary>
		public int GetRamRequired() => (_memManager.GetMaxRamAddress() + 1);

		public void UpdateVol(ushort[] buff)
		{
			_memManager.UpdateVol(buff);
			_project.UpdateValue();
		}
	}
}

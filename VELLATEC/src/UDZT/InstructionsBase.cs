/*
 * Base of a separate instruction tree in the UDZT namespace that works like the compilation-scheme
 * base. Each pass walks SubInstructions in list order: Locate allocates a zero-size code object
 * and then the children, sizes are summed from the children, binaries are concatenated and
 * listings nest between a header and footer. It adds GetAsmSize and a two-argument
 * InstructionInit. Leaves must override the size methods, since a node with no children reports 0.
 */
using System;
using VELLATEC.СompilationScheme.Instructions;
using System.Collections.Generic;



namespace VELLATEC.UDZT
{
    class InstructionsBase
    {
        protected List <InstructionsBase> SubInstructions;
		protected string instructionName;
		protected string segmentName;
		protected HelperClasses.MemObject _memObject;

		protected string deviceName;
		protected double deviceVersion;

		
		//..............................................................
		public InstructionsBase()
		{
			SubInstructions = new List<InstructionsBase>();
		}

		//..............................................................
		public InstructionsBase(string sName)
		{
			segmentName = sName;

			SubInstructions = new List<InstructionsBase>();
		}
		//..............................................................
		public virtual void Clear()
		{
			SubInstructions.Clear();
		}
		//..............................................................
		public virtual void  Locate( ref HelperClasses.MemManager mm)
		{
			// The object is named by instructionName, so one of the InstructionInit overloads
			// should have run first.
			_memObject = mm.Allocate(HelperClasses.MEMTYPE.CODE, 0, instructionName);

			foreach (var sub in SubInstructions)
			sub.Locate(ref mm);
		}
		//..............................................................
		public virtual void UpdateValue()
		{

			foreach (var inst in SubInstructions)
			inst.UpdateValue();
		}
		//..............................................................
		public virtual void InstructionInit(string name)
		{
			instructionName = name;
		}

		//..............................................................
		public void InstructionInit(string device, string proj)
		{
			// The name becomes device plus project, so "MR5" and "Main" give "MR5Main"; this
			// overload is not virtual.
			deviceName = device;
			instructionName = device + proj;
		}
        //..............................................................
        public virtual int GetBinSize()
		{
			int ret = 0;
			foreach (InstructionsBase sub in SubInstructions)
			{
				ret += sub.GetBinSize();
			}
			return ret;
		}
        //..............................................................
        public virtual int GetAsmSize()
        {
            // Sums the children recursively in the same way as GetBinSize, and returns 0 when
            // there are none.
            int ret = 0;
            foreach (InstructionsBase sub in SubInstructions)
            {
                ret += sub.GetAsmSize();
            }
            return ret;
        }
		//..............................................................
		public virtual string GenerateAsm(HelperClasses.MemManager mm)
		{
			string ret = ";----- "+instructionName+" -----;\n";
			ret += "; SEGMENT :" + segmentName + "\n";
			ret += "; Memory Usage    : 0x" + GetBinSize().ToString("X4") + "\n";
			foreach(var sub in SubInstructions)
			{
				ret += sub.GenerateAsm(mm);
			}

			ret += ";----- END OF "+instructionName+" -----;\n";
			return ret;
		}
        //----------------------------------------------------------
        public virtual UInt16[] GenerateBin(HelperClasses.MemManager mm)
        {
            // The total size is summed before any child generates, so each child's output must fit
            // its reported size or CopyTo throws.
            int i = 0;
            int size = 0;
            foreach (InstructionsBase sub in SubInstructions)
            {
                size += sub.GetBinSize();
            }
            UInt16[] buff = new UInt16[size];
            foreach (InstructionsBase sub in SubInstructions)
            {
                UInt16[] sBuff = sub.GenerateBin(mm);
                sBuff.CopyTo(buff, i);
                i += sBuff.Length;
            }
            return buff;
        }




    }
}

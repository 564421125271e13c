/*
 * Base node of an instruction tree that is placed in memory, printed as assembler text and packed
 * into binary words. Each virtual method walks _subInstructions in list order, so the order of the
 * children fixes both their addresses and the layout of the output. Derived nodes such as
 * VarInstruction read the object set by Locate when they generate, so Locate has to run before
 * GenerateAsm or GenerateBin.
 */
using System;
using System.Collections.Generic;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    internal class InstructionsBase
    {
        protected string name;
        protected string _segmentName;
        protected MemObject _memObject;
        /// <summary>
        /// Children in build order; every walk below uses this order.
        /// </summary>
        protected List<InstructionsBase> _subInstructions = new List<InstructionsBase>();

        public InstructionsBase(string sName)
        {
            _segmentName = sName;
        }

        public virtual void Clear()
        {
            _subInstructions.Clear();
        }

        public virtual void Locate(ref MemManager mm)
        {
            // The node itself takes a CODE allocation of size 0, so it uses no words and its
            // children are placed right after it.
            _memObject = mm.Allocate(MEMTYPE.CODE, 0, name);
            foreach (InstructionsBase sub in _subInstructions)
            {
                sub.Locate(ref mm);
            }
        }

        public virtual void UpdateValue()
        {
            foreach (InstructionsBase sub in _subInstructions)
            {
                sub.UpdateValue();
            }
        }

        public virtual void InstructionInit(string nm)
        {
            name = nm;
        }

        /// <summary>
        /// A plain node has no words of its own, so its size is the sum of its children's sizes.
        /// </summary>
        public virtual int GetBinSize()
        {
            int rez = 0;
            foreach (var sub in _subInstructions)
            {
                rez += sub.GetBinSize();
            }

            return rez;
        }

        public virtual string GenerateAsm(MemManager mm)
        {
            string rez = ";----- " + name + " -----;\n";
            rez += "; SEGMENT :" + _segmentName + "\n";
            // The size is printed in hex words, so a size of 300 shows as 0x012C.
            rez += "; Memory Usage    : 0x" + GetBinSize().ToString("X4") + "\n";
            foreach (var sub in _subInstructions)
            {
                rez += sub.GenerateAsm(mm);
            }

            rez += ";----- END OF " + name + " -----;\n";
            return rez;
        }

        /// <summary>
        /// The buffer is sized from each child's GetBinSize, and each child's output is then copied
        /// at a running offset. A child whose GenerateBin returns more words than its GetBinSize
        /// reports makes CopyTo throw.
        /// </summary>
        public virtual ushort[] GenerateBin(MemManager mm)
        {
            int count = 0;
            int binSize = 0;
            foreach (InstructionsBase sub in _subInstructions)
            {
                binSize += sub.GetBinSize();
            }
            ushort[] rez = new ushort[binSize];
            foreach (var sub in _subInstructions)
            {
                ushort[] temp = sub.GenerateBin(mm);
                temp.CopyTo(rez, count);
                count += temp.Length;
            }

            return rez;
        }
    }
}

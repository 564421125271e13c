/*
 * Base of the compilation tree: a node holds child instructions, and each pass recurses through
 * them in list order. Locate allocates memory in the shared MemManager, GenerateBin concatenates
 * the children's words, GetBinSize sums their sizes, UpdateValue pushes values back and
 * GenerateAsm builds a text listing. Leaves override these, and a node with no children reports
 * size 0 and an empty binary.
 */
using VELLATEC.HelperClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELLATEC.СompilationScheme.Instructions
{
    class InstructionsBase
    {
        protected string name;
        /// <summary>
        /// Passed down to children so that their memory object names share this prefix.
        /// </summary>
        protected string _segmentName;
        protected MemObject _memObject;
        protected List <InstructionsBase> subInstructions = new List<InstructionsBase>();

        //..............................................................
        public InstructionsBase(string sName)
        {
            _segmentName = sName;
        }
        //..............................................................
        public virtual void Clear()
        {
            subInstructions.Clear();
        }
        //..............................................................
        public virtual void Locate(ref MemManager mm)
        {
            // A zero-size code object marks the node itself; its children are then allocated after
            // it, in list order.
            _memObject = mm.Allocate(MEMTYPE.CODE, 0, name);

            foreach (var sub in subInstructions)
            sub.Locate(ref mm);

        }
        //..............................................................
        public virtual void UpdateValue()
        {
            foreach (var inst in subInstructions)
            inst.UpdateValue();
        }
        //..............................................................
        public virtual void InstructionInit(string nm)
        {
            name = nm;
        }
        //..............................................................
        public virtual int GetBinSize()
        {
            int ret = 0;
            foreach (InstructionsBase sub in subInstructions)
            {
                ret += sub.GetBinSize();
            }
            return ret;
        }
        //..............................................................
        public virtual UInt16[] GenerateBin(MemManager mm)
        {
            int i = 0;
            // Each child's GenerateBin output must fit within its GetBinSize, or CopyTo runs past
            // the buffer and throws.
            int size = subInstructions.Sum(inst => inst.GetBinSize());
            UInt16[] buff = new UInt16[size];
            foreach (InstructionsBase sub in subInstructions)
            {
                UInt16[] sBuff = sub.GenerateBin(mm);
                sBuff.CopyTo(buff, i);
                i += sBuff.Length;
            }
            return buff;
        }
        //..............................................................
        public virtual string GenerateAsm(MemManager mm)
        {
            string ret = ";----- "+name+" -----;\n";
            ret += "; SEGMENT :" + _segmentName + "\n";
            // Leaf blocks report the size of their located memory object, so this listing needs
            // Locate to have run first.
            ret += "; Memory Usage    : 0x" + GetBinSize().ToString("X4") + "\n";
            foreach(var sub in subInstructions)
            {
                ret += sub.GenerateAsm(mm);
            }

            ret += ";----- END OF "+name+" -----;\n";
            return ret;
        }
        //----------------------------------------------------------
        public virtual void SaveLogicInFile(Byte[] tbuff, MemManager memManager)
        {
            // The file is logic.bin next to the running executable, and it is overwritten each
            // time.
            string path = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath)
    + @"\logic.bin";

            try {
                using (var buffWriter = new System.IO.FileStream(path, System.IO.FileMode.Create))
                {
                    buffWriter.Write(tbuff, 0, tbuff.Length);
                }
            }
            catch(Exception ex)
            {
                // Any failure reaches the caller as InvalidDataException carrying the original
                // message.
                throw new System.IO.InvalidDataException(ex.Message);
            }
        }
    }
}

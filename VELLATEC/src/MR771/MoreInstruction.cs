/*
 * Emits MORE and LESS comparison blocks as six binary words, and these classes override only
 * GenerateBin. Word 0 holds code 29 or 30 in the low byte and the shiftR property in the high
 * byte. Word 1 is the output address and the next words are the input addresses. The ustavkaVozvr
 * property goes in the second-to-last word and the last word is zero.
 */
using System;
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// 
    /// Сравнение аналоговых MORE
    /// 
    /// </summary>
    internal class MoreInstruction : BlockInstruction
    {
        public MoreInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 6;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // Example: shiftR 2 gives 29 + 512 = 541.
            buff[0] = (UInt16)(29 + Convert.ToUInt16(_userData["shiftR"]) * 256);
            buff[1] = GetAddress(mm, outputs[1]);
            // Bit 15 flags a pin whose option is not "direct", so address 0x0012 becomes 0x8012.
            if (outputs[1]._option != "direct")
            {
                buff[1] |= (UInt16)0x8000;
            }
            for (int i = 1; i <= inputs.Count; i++)
            {
                buff[1 + i] = GetAddress(mm, inputs[i]);
                if (inputs[i]._option != "direct")
                {
                    buff[1 + i] |= (UInt16)0x8000;
                }
            }
            // This is written after the input loop, so with two inputs it lands in word 4, right
            // after them.
            buff[_blockSize - 2] = Convert.ToUInt16(_userData["ustavkaVozvr"]);
            buff[_blockSize - 1] = 0;
            return buff;
        }
    }

    /// <summary>
    /// 
    /// Сравнение аналоговых LESS
    /// 
    /// </summary>
    internal class LessInstruction : BlockInstruction
    {
        public LessInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            _blockSize = 6;
        }

        public override UInt16[] GenerateBin(MemManager mm)
        {
            UInt16[] buff = new UInt16[_blockSize];
            // This uses the MORE layout with code 30 in the low byte.
            buff[0] = (UInt16)(30 + Convert.ToUInt16(_userData["shiftR"]) * 256);
            buff[1] = GetAddress(mm, outputs[1]);
            if (outputs[1]._option != "direct")
            {
                buff[1] |= (UInt16)0x8000;
            }
            for (int i = 1; i <= inputs.Count; i++)
            {
                buff[1 + i] = GetAddress(mm, inputs[i]);
                if (inputs[i]._option != "direct")
                {
                    buff[1 + i] |= (UInt16)0x8000;
                }
            }
            buff[_blockSize - 2] = Convert.ToUInt16(_userData["ustavkaVozvr"]);
            buff[_blockSize - 1] = 0;
            return buff;
        }
    }
}

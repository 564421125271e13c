/*
 * Emits AND blocks through the shared simple-logic layout, with assembly mnemonic AND and binary
 * code 6 in the low byte of the first word.
 */
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// 
    /// AND
    /// 
    /// </summary>
    internal class AndInstruction : SimpleLogicInstruction
    {
        public AndInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "AND";
            BinCode = 6;
        }
    }
}

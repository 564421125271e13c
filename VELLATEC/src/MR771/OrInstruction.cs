/*
 * Emits OR blocks through the shared simple-logic layout, with assembly mnemonic OR and binary
 * code 7 in the low byte of the first word.
 */
using VELLATEC.HelperClasses;

namespace VELLATEC.MR771
{
    /// <summary>
    /// 
    /// OR
    /// 
    /// </summary>
    internal class OrInstruction : SimpleLogicInstruction
    {
        public OrInstruction(string sName, SchematicSystem schem) : base(sName, schem)
        {
            AsmCode = "OR";
            BinCode = 7;
        }
    }
}

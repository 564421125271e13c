/*
 * Key filter shared by ushort rules: returns true for anything but a digit or backspace.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public abstract class ValidatingRuleBaseUshort:ValidatingRuleBase<ushort>
    {
        public override bool IsValidKey(char key)
        {
            return !(char.IsDigit(key) || key == 0x8);
        }
    }
}

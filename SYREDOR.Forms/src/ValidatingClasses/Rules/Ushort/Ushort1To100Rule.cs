/*
 * Ushort range 1..100, so 0 is out of range; ushort.Parse throws on empty text.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public class Ushort1To100Rule : ValidatingRuleBaseUshort
    {
        public override ushort Parse(string value)
        {
            return ushort.Parse(value);
        }

        public override ushort Min => 1;

        public override ushort Max => 100;
    }
}

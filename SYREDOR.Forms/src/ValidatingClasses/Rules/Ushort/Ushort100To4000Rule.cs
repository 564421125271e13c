/*
 * Ushort range 100..4000; ushort.Parse throws on empty text or on values above 65535.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public class Ushort100To4000Rule: ValidatingRuleBaseUshort
    {
        public override ushort Parse(string value)
        {
            return ushort.Parse(value);
        }

        public override ushort Min => 100;
        public override ushort Max => 4000;
    }
}

/*
 * Ushort range 0..298; ushort.Parse throws on empty text or on values above 65535.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public class UshortTo298Rule : ValidatingRuleBaseUshort
    {
        public override ushort Parse(string value)
        {
            return ushort.Parse(value);
        }

        public override ushort Min => 0;

        public override ushort Max => 298;
    }
}

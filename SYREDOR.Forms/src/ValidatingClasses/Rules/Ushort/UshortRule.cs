/*
 * Ushort rule spanning the full type range 0..65535, so any text ushort.Parse accepts is in range.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public class UshortRule: ValidatingRuleBaseUshort
    {
        public override ushort Parse(string value)
        {
            return ushort.Parse(value);
        }

        public override ushort Min => 0;

        public override ushort Max => 65535;
    }
}

/*
 * Ushort range 0..65534, which excludes only the type's top value 65535; ushort.Parse throws on
 * empty text.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public class UshortTo65534Rule: ValidatingRuleBaseUshort
    {
        public override ushort Parse(string value)
        {
            return ushort.Parse(value);
        }
        public override ushort Min => 0;
        public override ushort Max => 65534;
    }
}

/*
 * Ushort rule whose bounds are set once in the constructor; ushort.Parse throws on empty,
 * non-numeric or above-65535 text.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public class CustomUshortRule : ValidatingRuleBaseUshort
    {
        public CustomUshortRule(ushort min, ushort max)
        {
            this.Min = min;
            this.Max = max;
        }
        public override ushort Parse(string value)
        {
           return ushort.Parse(value);
        }
        public override ushort Min { get; }

        public override ushort Max { get; }
    }
}

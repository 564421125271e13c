/*
 * Ushort range 0..359 whose Parse does not throw.
 */
using System;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public class UshortFazaRule : ValidatingRuleBaseUshort
    {
        public override ushort Parse(string value)
        {
            try
            {
                return  ushort.Parse(value);
            }
            catch (Exception)
            {
                // Any failure, including empty, non-numeric or over-65535 text, yields 0, which
                // lies inside the range.
                return 0;
            }
           
        }

        public override ushort Min => 0;
        public override ushort Max => 359;
    }
}

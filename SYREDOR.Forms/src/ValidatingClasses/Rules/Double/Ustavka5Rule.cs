/*
 * Fixed double range 0..5, parsed with the current culture's decimal mark; empty or non-numeric
 * text makes double.Parse throw.
 */
using System;
using SYREDOR.Forms.ValidatingClasses.Rules.Double;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Double
{
    public class Ustavka5Rule : ValidatingRuleBaseDouble
    {
        public override double Parse(string value)
        {
            return System.Double.Parse(value, System.Globalization.CultureInfo.CurrentCulture);
        }

        public override double Min => 0.0;
        public override double Max => 5;
    }
}

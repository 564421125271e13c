/*
 * Fixed double range 0..100, parsed in the current culture; double.Parse throws on empty or
 * non-numeric text.
 */
using System;
using System.Globalization;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Double
{
    public class Ustavka100Rule : ValidatingRuleBaseDouble
    {
        public override double Parse(string value)
        {
            return System.Double.Parse(value, CultureInfo.CurrentCulture);
        }

        public override double Min => 0.0;

        public override double Max => 100;
    }
}

/*
 * Fixed double range 40..60 with a nonzero lower bound; current-culture parsing, and double.Parse
 * throws on empty input.
 */
using System;
using System.Globalization;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Double
{
    public class Ustavka40To60Rule: ValidatingRuleBaseDouble
    {
        public override double Parse(string value)
        {
            return System.Double.Parse(value, CultureInfo.CurrentCulture);
        }

        public override double Min => 40;

        public override double Max => 60;
    }
}

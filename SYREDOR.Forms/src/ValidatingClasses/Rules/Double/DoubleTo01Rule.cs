/*
 * Fixed double range 0..0.1, parsed in the current culture; empty or non-numeric text makes
 * double.Parse throw.
 */
using System;
using System.Globalization;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Double
{
    public class DoubleTo01Rule : ValidatingRuleBaseDouble
    {

        public override double Parse(string value)
        {
            return System.Double.Parse(value, CultureInfo.CurrentCulture);
        }

        public override double Min => 0.0;

        public override double Max => 0.1;
    }
}

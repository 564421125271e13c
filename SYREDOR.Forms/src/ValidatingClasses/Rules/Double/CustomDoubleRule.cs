/*
 * Double rule with its range and rounding set by the constructor; Parse maps "" to 0, otherwise
 * parses in the current culture and rounds, to five digits by default.
 */
using System;
using System.Globalization;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Double
{
    public class CustomDoubleRule: ValidatingRuleBaseDouble
    {
        private double _min;
        private double _max;
        private int _digits;

        public CustomDoubleRule(double min, double max): this(min, max, 5)
        {
        }

        public CustomDoubleRule(double min, double max, int digits)
        {
            _min = min;
            _max = max;
            _digits = digits;
        }

        public override double Parse(string value)
        {
            if (value == "")
            {
                return 0;
            }
            // With digits 2, "3,14159" in a comma culture gives 3.14; Math.Round throws if digits
            // is outside 0..15.
            return Math.Round(double.Parse(value, CultureInfo.CurrentCulture), _digits);
        }

        public override double Min => _min;
        public override double Max => _max;
    }
}

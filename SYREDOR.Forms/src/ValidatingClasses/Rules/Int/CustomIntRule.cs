/*
 * Integer rule with bounds fixed at construction; int.Parse throws on empty text or on values
 * outside the int range.
 */
using SYREDOR.Forms.ValidatingClasses.Rules.Double;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Int
{
    public class CustomIntRule: ValidatingRuleBase<int>
    {
        public override int Min { get; }

        public override int Max { get; }

        public CustomIntRule(int min, int max)
        {
            this.Min = min;
            this.Max = max;
        }

        /// <summary>
        /// Only digits and backspace pass, so a '-' cannot be typed even when Min is negative.
        /// </summary>
        public override bool IsValidKey(char key)
        {
            return !(char.IsDigit(key) || key == 0x8);
        }

        public override int Parse(string value)
        {
            return int.Parse(value);
        }
    }
}

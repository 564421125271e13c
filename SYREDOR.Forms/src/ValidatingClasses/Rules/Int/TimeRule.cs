/*
 * Integer range 0..3276700; keys are limited to digits and backspace, and int.Parse throws on
 * empty or non-numeric text.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Int
{
    public class TimeRule : ValidatingRuleBase<int>
    {
        public override int Parse(string value)
        {
            return int.Parse(value);
        }

        public override int Min => 0;

        public override int Max => 3276700;

        public override bool IsValidKey(char key)
        {
            return !(char.IsDigit(key) || key == 0x8);
        }
    }
}

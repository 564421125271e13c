/*
 * Integer range 20..3276700; keys are limited to digits and backspace, and int.Parse throws on
 * empty or non-numeric text.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Int
{
    public class TimeRule20: ValidatingRuleBase<int>
    {
        public override int Parse(string value)
        {
            return int.Parse(value);
        }
        public override int Min => 20;

        public override int Max => 3276700;
        public override bool IsValidKey(char key)
        {
            return !(char.IsDigit(key) || key == 0x8);
        }
    }
}

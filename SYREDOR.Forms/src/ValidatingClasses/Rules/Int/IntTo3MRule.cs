/*
 * Integer range 0..3000000; only digits and backspace pass the key filter, and int.Parse throws on
 * empty text.
 */
namespace SYREDOR.Forms.ValidatingClasses.Rules.Int
{
    public class IntTo3MRule : ValidatingRuleBase<int>
    {
        public override bool IsValidKey(char key)
        {
            return !(char.IsDigit(key) || key == 0x8);
        }

        public override int Parse(string value)
        {
            return int.Parse(value);
        }

        public override int Min => 0;

        public override int Max => 3000000;
    } 
}

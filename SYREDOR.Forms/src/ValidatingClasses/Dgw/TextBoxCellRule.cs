/*
 * Pairs a fixed grid cell position, given as row and column indexes at construction, with a
 * validating rule that can be replaced later through the Rule setter.
 */
namespace SYREDOR.Forms.ValidatingClasses.Dgw
{
    public class TextboxCellRule
    {
        private int _row;
        private int _column;
        private IValidatingRule _rule;

        public TextboxCellRule(int row, int column, IValidatingRule rule)
        {
            _row = row;
            _column = column;
            this.Rule = rule;
        }

        public int Row { get { return _row; } }
        public int Column { get { return _column; } }

        public IValidatingRule Rule
        {
            get { return this._rule; }
            set { _rule = value; }
        }
    }
}

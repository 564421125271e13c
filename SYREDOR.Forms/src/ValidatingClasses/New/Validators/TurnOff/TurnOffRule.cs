namespace SYREDOR.Forms.ValidatingClasses.New.Validators.TurnOff
{
    public class TurnOffRule : ITurnOffRule
    {
        private object _offValue;

        public TurnOffRule(int column, object offValue, bool main = false, params int[] indexes)
        {
            this.Column = column;
            this._offValue = offValue;
            this.Indexes = indexes;
            this.Main = main;
        }

        /// <summary>
        /// Compared as text, so 1 and "1" match; a null value matches only a null off value.
        /// </summary>
        public bool IsNeedTurnOff(object value) => this._offValue?.ToString() == value?.ToString();

        public int Column { get; private set; }

        /// <summary>
        /// Columns switched off by this rule.
        /// </summary>
        public int[] Indexes { get; private set; }
        /// <summary>
        /// A main rule, when enabling, also re-applies the rules of the columns it covers.
        /// </summary>
        public bool Main { get; private set; }
    }
}

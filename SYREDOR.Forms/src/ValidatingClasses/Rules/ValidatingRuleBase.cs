using System;

namespace SYREDOR.Forms.ValidatingClasses.Rules
{
    /// <summary>
    /// Базовое правило: значение допустимо, если Min &lt;= значение &lt;= Max.
    /// </summary>
    public abstract class ValidatingRuleBase<T> : IValidatingRule<T> where T : struct, IComparable<T>
    {
        public abstract T Parse(string value);

        public abstract T Min { get; }

        public abstract T Max { get; }

        public virtual bool IsValid(T value)
        {
            return value.CompareTo(this.Min) >= 0 && value.CompareTo(this.Max) <= 0;
        }

        public bool IsValid(string value)
        {
            try
            {
                return this.IsValid(this.Parse(value));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual bool IsValidKey(char key)
        {
            return false;
        }

        public virtual string ErrorMessage
        {
            get { return string.Format("Диапазон {0} .. {1}", this.Min, this.Max); }
        }

        object IValidatingRule.Parse(string value) => this.Parse(value);

        object IValidatingRule.Min => this.Min;

        object IValidatingRule.Max => this.Max;
    }
}

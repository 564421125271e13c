/*
 * Ushort rule that accepts an inclusive range plus one extra value that may lie outside it.
 */
using System;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Ushort
{
    public class CustomDifficultUshortRule : ValidatingRuleBaseUshort
    {
        public override ushort Min { get; }

        public override ushort Max { get; }
        public ushort UnicValue { get; }


        public CustomDifficultUshortRule(ushort unicValue, ushort min, ushort max)
        {
            Min = min;
            Max = max;
            UnicValue = unicValue;
        }

        public override ushort Parse(string value)
        {
            return ushort.Parse(value);
        }

        /// <summary>
        /// With UnicValue 0, Min 10 and Max 100, the values 0, 10, 50 and 100 pass, while 5 and 101
        /// fail.
        /// </summary>
        public override bool IsValid(ushort value)
        {
            return !(value.CompareTo(Min) < 0 || value.CompareTo(Max) > 0) ||
                   value.CompareTo(UnicValue) == 0;
        }

        public override string ErrorMessage
        {
            // Names the extra value first and then the range, matching the two cases IsValid
            // accepts.
            get { return string.Format("Число должно быть {0} или в диапазоне {1}..{2}.", UnicValue, Min, Max); }
        }
    }
}

/*
 * Shared key filter and range message for double rules; each subclass supplies Parse, Min and Max.
 */
using System;
using System.Globalization;
using System.Linq;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Double
{
    public abstract class ValidatingRuleBaseDouble : ValidatingRuleBase<System.Double>
    {
        public override bool IsValidKey(char key)
        {
            // Returns true for rejected keys; '-' is allowed only when Min or Max is negative, and
            // the decimal mark comes from the current culture.
            bool result = (Max < 0 | Min < 0) ? !(char.IsDigit(key) || key == 0x8 || key == '-' || System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Contains(key))
                        : !(char.IsDigit(key) || key == 0x8 || System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Contains(key));
            return result;
        }
        
        public override string ErrorMessage
        {
            get
            {
                // A fractional bound keeps the default formatting, e.g. 0..0.1 shows "Диапазон 0
                // .. 0,1"; whole bounds get the separator and "0" appended, e.g. 0..100 shows
                // "Диапазон 0,0 .. 100,0" in a comma culture.
                if ((Math.Abs(Min - (int) Min) > 0) || Math.Abs(Max - (int) Max) > 0)
                {
                    return string.Format("Диапазон {0} .. {1}", Min, Max);
                }
                return string.Format("Диапазон {0}{1}0 .. {2}{3}0", Min, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator,
                    Max, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }
        }
    }
}

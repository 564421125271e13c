/*
 * Double rule that limits how many digits may follow the decimal mark and keeps the reason for the
 * last failure, so ErrorMessage reflects the most recent Parse call on the same instance.
 */
using System;
using System.Globalization;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Double
{
    public class DoubleToComaRule : ValidatingRuleBaseDouble
    {
        private double _min;
        private double _max;
        private double _count;

        private string _message = string.Empty;

        public DoubleToComaRule(double min, double max, int count)
        {
            _min = min;
            _max = max;
            _count = count;
        }


        public override double Parse(string value)
        {
            _message = string.Empty;
            // Splits on both ',' and '.' whatever the culture and checks only the second piece;
            // with count 2, "1,234" has a 3-digit tail, so it sets the digit message and throws.
            var result = value.Split(new char[] { ',', '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (result.Length > 1)
            {
                if (result[1].Length > _count)
                {
                    _message = string.Format("После запятой должно быть {0} знаков", _count);
                    throw new Exception();
                }
            }
            // The parsed value is always rounded to 5 digits, independent of count.
            return  Math.Round(double.Parse(value, CultureInfo.CurrentCulture), 5);
        }

        public override double Min => _min;

        public override double Max => _max;

        public override string ErrorMessage
        {
            get
            {
                if (_message == string.Empty)
                {
                    // With min 0, max 10 and count 2 this reads "Диапазон 0.00 .. 10.00", using
                    // the culture's decimal mark.
                    string template = "Диапазон {0:F" + _count.ToString() + "} .. {1:F" + _count.ToString() + "}";
                    return string.Format(template, _min, _max);
                }
                else
                {
                    return _message;
                }
                
            }
        }
    }
}

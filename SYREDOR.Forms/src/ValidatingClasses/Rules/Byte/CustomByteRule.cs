/*
 * Byte rule whose bounds come from the constructor; byte.Parse throws on non-numeric text or
 * values above 255 rather than clamping.
 */
using System;
using SYREDOR.Forms.ValidatingClasses.Rules.Double;

namespace SYREDOR.Forms.ValidatingClasses.Rules.Byte
{
    public class CustomByteRule: ValidatingRuleBase<byte>
    {
        private byte _min;
        private byte _max;

        public CustomByteRule(byte min, byte max)
        {
            _min = min;
            _max = max;
        }
        public override byte Parse(string value)
        {
            return byte.Parse(value);
        }
        public override byte Min => _min;

        public override byte Max => _max;

        /// <summary>
        /// Returns true for any character other than a digit or backspace (0x8), and false for the
        /// allowed keys.
        /// </summary>
        public override bool IsValidKey(char key)
        {
            return !(char.IsDigit(key) || key == 0x8);
        }

    }
}

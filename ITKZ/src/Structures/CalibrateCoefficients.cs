/*
 * Holds nine calibration coefficients, three for each of groups A, B and C, as 16-bit words whose
 * order is fixed by the Layout attributes, and presents each one as a double for binding. Every
 * word uses the same sign-and-magnitude fixed-point format: bit 15 is the sign, bits 12–14 hold
 * the integer part and bits 0–11 hold the fraction in steps of 1/4096. Getters decode the word and
 * round to three decimals. Setters rebuild the whole word from the value, so nothing from the
 * previous word survives a write. The nine properties repeat one pattern and differ only in the
 * field they use.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.ValidatingClasses;
using System;
using Unicon.Common.Connection;

namespace ITKZ.Structures
{
    /// <summary>
    /// BindingProperty indices 0–8 follow the same order as the Layout positions of the backing
    /// words.
    /// </summary>
    public class CalibrateCoefficients : StructBase
    {
        #region Переменные

            /// <summary>
            /// The Layout index gives each word's position in the block: 0–2 are A1–A3, 3–5 are
            /// B1–B3 and 6–8 are C1–C3.
            /// </summary>
            [Layout(0)] private ushort _ka1;
            [Layout(1)] private ushort _ka2;
            [Layout(2)] private ushort _ka3;
            [Layout(3)] private ushort _kb1;
            [Layout(4)] private ushort _kb2;
            [Layout(5)] private ushort _kb3;
            [Layout(6)] private ushort _kc1;
            [Layout(7)] private ushort _kc2;
            [Layout(8)] private ushort _kc3;

        #endregion

        #region Свойства

            [BindingProperty(0)]
            public double Ka1
            {
                get
                {
                    // The shift moves bits 12–14 down to give the integer part, 0 to 7. The sign
                    // bit 15 is not part of this value.
                    int int16 = Common.GetBits(_ka1, 12, 13, 14) >> 12;
                    // The low twelve bits count steps of 1/4096, so 2048 gives 0.5 and 4095 gives
                    // about 0.99976.
                    double drob = Common.GetBits(_ka1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    // Bit 15 negates the whole magnitude, so 0x1800 reads as 1.5 and 0x9800 as
                    // -1.5. Rounding to three places means a value read back can differ from the
                    // one written by up to 0.0005.
                    return Math.Round(Common.GetBit(_ka1, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                // The integer assignment replaces the previous word. The fraction is then added,
                // and the sign is applied last, so the sum cannot disturb bit 15.
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16) Math.Abs(value);
                    // Casting the absolute value truncates it to the integer part: for 1.5 that is
                    // 1, shifted to 0x1000. Only magnitudes below 8 fit in the three integer bits.
                    _ka1 = (UInt16) (iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    // For 1.5 the fraction 0.5 becomes 2048. A fraction very close to 1 rounds to
                    // 4096, which carries into the integer bits, so 1.99999 is stored as 2.0.
                    ushort res = (UInt16) Math.Round(db*4096);
                    // Adding works in place of OR because the integer part uses only bit 12 and
                    // above: 0x1000 + 2048 = 0x1800.
                    _ka1 += res;
                    //знак
                    _ka1 = value < 0 ? Common.SetBit(_ka1, 15, true) : Common.SetBit(_ka1, 15, false);
                }
            }

            /// <summary>
            /// Same encoding as Ka1, stored in the word at layout position 1.
            /// </summary>
            [BindingProperty(1)]
            public double Ka2
            {
                get
                {
                    int int16 = Common.GetBits(_ka2, 12, 13, 14) >> 12;
                    double drob = Common.GetBits(_ka2, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    return Math.Round(Common.GetBit(_ka2, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16)Math.Abs(value);
                    _ka2 = (UInt16)(iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    ushort res = (UInt16)Math.Round(db * 4096);
                    _ka2 += res;
                    //знак
                    _ka2 = value < 0 ? Common.SetBit(_ka2, 15, true) : Common.SetBit(_ka2, 15, false);
                }
            }

            /// <summary>
            /// Same encoding as Ka1, stored in the word at layout position 2.
            /// </summary>
            [BindingProperty(2)]
            public double Ka3
            {
                get
                {
                    
                    int int16 = Common.GetBits(_ka3, 12, 13, 14) >> 12;
                    double drob = Common.GetBits(_ka3, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    return Math.Round(Common.GetBit(_ka3, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16)Math.Abs(value);
                    _ka3 = (UInt16)(iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    ushort res = (UInt16)Math.Round(db * 4096);
                    _ka3 += res;
                    //знак
                    _ka3 = value < 0 ? Common.SetBit(_ka3, 15, true) : Common.SetBit(_ka3, 15, false);
                }
            }

            /// <summary>
            /// First B coefficient, using Ka1's format, stored at layout position 3.
            /// </summary>
            [BindingProperty(3)]
            public double Kb1
            {
                get
                {
                    int int16 = Common.GetBits(_kb1, 12, 13, 14) >> 12;
                    double drob = Common.GetBits(_kb1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    return Math.Round(Common.GetBit(_kb1, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16)Math.Abs(value);
                    _kb1 = (UInt16)(iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    ushort res = (UInt16)Math.Round(db * 4096);
                    _kb1 += res;
                    //знак
                    _kb1 = value < 0 ? Common.SetBit(_kb1, 15, true) : Common.SetBit(_kb1, 15, false);
                }
            }

            /// <summary>
            /// Same format as Ka1, stored at layout position 4.
            /// </summary>
            [BindingProperty(4)]
            public double Kb2
            {
                get
                {
                    int int16 = Common.GetBits(_kb2, 12, 13, 14) >> 12;
                    double drob = Common.GetBits(_kb2, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    return Math.Round(Common.GetBit(_kb2, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16)Math.Abs(value);
                    _kb2 = (UInt16)(iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    ushort res = (UInt16)Math.Round(db * 4096);
                    _kb2 += res;
                    //знак
                    _kb2 = value < 0 ? Common.SetBit(_kb2, 15, true) : Common.SetBit(_kb2, 15, false);
                }
            }

            /// <summary>
            /// Same format as Ka1, stored at layout position 5.
            /// </summary>
            [BindingProperty(5)]
            public double Kb3
            {
                get
                {
                    int int16 = Common.GetBits(_kb3, 12, 13, 14) >> 12;
                    double drob = Common.GetBits(_kb3, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    return Math.Round(Common.GetBit(_kb3, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16)Math.Abs(value);
                    _kb3 = (UInt16)(iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    ushort res = (UInt16)Math.Round(db * 4096);
                    _kb3 += res;
                    //знак
                    _kb3 = value < 0 ? Common.SetBit(_kb3, 15, true) : Common.SetBit(_kb3, 15, false);
                }
            }

            /// <summary>
            /// First C coefficient, using Ka1's format, stored at layout position 6.
            /// </summary>
            [BindingProperty(6)]
            public double Kc1
            {
                get
                {
                    int int16 = Common.GetBits(_kc1, 12, 13, 14) >> 12;
                    double drob = Common.GetBits(_kc1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    return Math.Round(Common.GetBit(_kc1, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16)Math.Abs(value);
                    _kc1 = (UInt16)(iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    ushort res = (UInt16)Math.Round(db * 4096);
                    _kc1 += res;
                    //знак
                    _kc1 = value < 0 ? Common.SetBit(_kc1, 15, true) : Common.SetBit(_kc1, 15, false);
                }
            }

            /// <summary>
            /// Same format as Ka1, stored at layout position 7.
            /// </summary>
            [BindingProperty(7)]
            public double Kc2
            {
                get
                {
                    int int16 = Common.GetBits(_kc2, 12, 13, 14) >> 12;
                    double drob = Common.GetBits(_kc2, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    return Math.Round(Common.GetBit(_kc2, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16)Math.Abs(value);
                    _kc2 = (UInt16)(iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    ushort res = (UInt16)Math.Round(db * 4096);
                    _kc2 += res;
                    //знак
                    _kc2 = value < 0 ? Common.SetBit(_kc2, 15, true) : Common.SetBit(_kc2, 15, false);
                }
            }

            /// <summary>
            /// Last coefficient in the block, stored at layout position 8. The sign is again
            /// applied after the magnitude.
            /// </summary>
            [BindingProperty(8)]
            public double Kc3
            {
                get
                {
                    int int16 = Common.GetBits(_kc3, 12, 13, 14) >> 12;
                    double drob = Common.GetBits(_kc3, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11) / 4096D;
                    return Math.Round(Common.GetBit(_kc3, 15) ? -1 * (int16 + drob) : int16 + drob, 3);
                }
                set
                {
                    // 3 бита целая часть
                    ushort iInt = (UInt16)Math.Abs(value);
                    _kc3 = (UInt16)(iInt << 12);
                    // 12 бит дробная часть
                    double db = Math.Abs(value) - iInt;
                    ushort res = (UInt16)Math.Round(db * 4096);
                    _kc3 += res;
                    //знак
                    _kc3 = value < 0 ? Common.SetBit(_kc3, 15, true) : Common.SetBit(_kc3, 15, false);
                }
            }

        #endregion
    }
}

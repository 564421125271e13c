/*
 * Converts between raw 16-bit device words and engineering values, and formats measured words as
 * display strings. Get methods scale a word to a double and Set methods reverse them, using three
 * encodings. In 8.8 fixed point the word is divided by 256. In full-range scaling 0..65535 spans
 * 0..N. In the third, bit 15 selects a multiplier and the low 15 bits hold the magnitude. Set
 * methods truncate through a cast unless they call Math.Round, and most map the top of their range
 * to 0xFFFF or 0x7FFF. The nested Analog class turns raw readings and coefficients into text with
 * unit suffixes.
 */
using System;
using Unicon.Common.Connection;

namespace SYREDOR.Forms.MeasuringClasses
{
    public static class ValuesConverterCommon
    {
        #region Общий класс для предыдущих

        /// <summary>
        /// Full-range scale onto 0..2 with four decimals: 32768 gives 1.0000153, returned as 1.
        /// </summary>
        public static double GetUstavka2(ushort value)
        {
            double d = value / 65535.0 * 2;
            return Math.Round(d, 4);
        }

        /// <summary>
        /// The cast truncates: 1.0 gives 32767.5, stored as 32767, which GetUstavka2 reads back as
        /// 1.
        /// </summary>
        public static ushort SetUstavka2(double value)
        {
            if (Math.Abs(value - 2) < 0.00001)
            {
                return 0xFFFF;
            }

            return (ushort)(value / 2 * 65535);

        }

        #region ОБЩИЕ

        /// <summary>
        /// 8.8 fixed point to two decimals: 128 gives 0.5.
        /// </summary>
        public static double GetPersent(ushort value)
        {
            return Math.Round(value / 256.0,2);
        }

        /// <summary>
        /// The inverse of GetPersent: 100 gives 25600.
        /// </summary>
        public static ushort SetPersent(double value)
        {
            return (ushort) (value*256);
        }


        #endregion
        #region MR901


        public static double GetU(ushort value)
        {
            return Math.Round(value / 256.0, 2);
        }

        /// <summary>
        /// 256 * 256 is 65536, one past the ushort range, so 256 is stored as the largest word
        /// instead. The largest value that can be stored exactly is 65535 / 256, about 255.996.
        /// </summary>
        public static ushort SetU(double value)
        {
            if (Math.Abs(value - 256) < 0.01)
            {
                return 0xFFFF;
            }

            return (ushort)(value * 256);
        }

        public static double GetUstavka256(ushort value)
        {
            return Math.Round(value / 256.0, 2);
        }
        /// <summary>
        /// A raw 12 and a raw 13 both give 0.05 after rounding to two decimals. This pairs with
        /// SetUstavka256FromDfDf, which stores 0.05 as 13.
        /// </summary>
        public static double GetUstavka256MR801(ushort value)
        {
            if ((value == 12))
            {
                value = 13;
            }
            return Math.Round(value / 256.0, 2);
        }

        public static ushort SetUstavka256(double value)
        {
            if (Math.Abs(value - 256) < 0.0001)
            {
                return 0xFFFF;
            }

            return (ushort)(value * 256);
        }

        /// <summary>
        /// 0.05 * 256 is 12.8, which the cast would truncate to 12; replacing the value with 13 /
        /// 256 makes it store 13. The check is exact equality, so only a double equal to 0.05 is
        /// adjusted.
        /// </summary>
        public static ushort SetUstavka256FromDfDf(double value)
        {
            if (value == 0.05)
            {
                value = 0.05078125;
            }

            if (Math.Abs(value - 256) < 0.0001)
            {
                return 0xFFFF;
            }

            return (ushort)(value * 256);
        }

        /// <summary>
        /// 200 * 327.675 is 65535, the full word. For example, 50 gives 16383.75, which is rounded
        /// to 16384.
        /// </summary>
        public static ushort SetAplituda(double value)
        {
            return (ushort)Math.Round(value * 327.675);
        }

        public static double GetAplituda(ushort value)
        {
            return Math.Round (value / 327.675,2);
        }

        /// <summary>
        /// Bit 15 is cleared first, so it never affects the result: 0x8100 and 0x0100 both give 1.
        /// </summary>
        public static double GetKth(ushort value)
        {
            value = value.SetBit(15, false);
            return Math.Round(value / 256.0, 2);
        }

        /// <summary>
        /// 128 * 256 is 32768, which would set bit 15, so 128 is capped at 0x7FFF. That is the
        /// largest magnitude GetKth can read.
        /// </summary>
        public static ushort SetKth(double value)
        {
            if (Math.Abs(value - 128) < 0.0001)
            {
                return 0x7FFF;
            }

            return (ushort)(value * 256);
        }

        /// <summary>
        /// Works like SetKth but rounds instead of truncating: 1.999 gives 511.744, stored as 512
        /// here and as 511 by SetKth.
        /// </summary>
        public static ushort SetKthRound(double value)
        {
            if (Math.Abs(value - 128) < 0.0001)
            {
                return 0x7FFF;
            }

            return (ushort)Math.Round(value * 256);
        }

        /// <summary>
        /// Full-range scale onto 0..100: 32768 gives 50.00076, returned as 50.
        /// </summary>
        public static double GetUstavka100(ushort value)
        {
            double d = value / 65535.0 * 100;
            return Math.Round(d,2);
        }

        /// <summary>
        /// Values other than the top truncate: 50 gives 32767.5, stored as 32767.
        /// </summary>
        public static ushort SetUstavka100(double value)
        {
            if (Math.Abs(value - 100) < 0.0001)
            {
                return 0xFFFF;
            }

            return (ushort)(value / 100 * 65535);

        }

        public static double GetUstavka5(ushort value)
        {
            double d = value / 65535.0 * 5;
            return Math.Round(d,2);
        }

        public static ushort SetUstavka5(double value)
        {
            if (Math.Abs(value - 5) < 0.0001)
            {
                return 0xFFFF;
            }

            return (ushort)(value / 5 * 65535);

        }

        /// <summary>
        /// Bit 15 selects the step: when set, each step is 100; when clear, each step is 10. The
        /// low 15 bits count the steps, so 0x8BB8 gives 3000 * 100 = 300000.
        /// </summary>
        public static int GetWaitTime(ushort time)
        {
            int multiple = time.GetBit(15) ? 100 : 10;
            time = time.SetBit(15, false);
            return multiple * time;
        }

        /// <summary>
        /// Values from 300000 up use steps of 100 with bit 15 set; below that, steps of 10 give
        /// counts under 30000. Division truncates: 300050 becomes 3000 steps, read back as 300000,
        /// and 299995 becomes 29999, read back as 299990.
        /// </summary>
        public static ushort SetWaitTime(int time)
        {

            ushort res;
            bool isSeconds = time >= 300000;
            if (isSeconds)
            {
                res = (ushort)(time / 100.0);
                res = res.SetBit(15, true);
            }
            else
            {
                res = (ushort)(time / 10.0);
            }
            return res;
        }

        /// <summary>
        /// Worked example: 6400 * 10240 = 65536000, which is at least 0x8000, so 65536 is added.
        /// Shifting right by 16 gives 1001, and dividing by 256 gives 3.91015625. That is truncated
        /// to two decimals as 3.91, never rounded up.
        /// </summary>
        public static double GetIn(ushort i)
        {
            uint temp = (uint)(i * 10240);
            if (temp >= 0x8000)
            {
                temp += 0x10000;
            }

            temp >>= 16;
            var x = temp / 256.0;
            return Math.Truncate(x * 100)/ 100; // округление в меньшую сторону
        }

        /// <summary>
        /// Values within 0.0001 of 40 are stored as 0xFFFF. Otherwise the value is truncated to 8.8
        /// fixed point, multiplied by 209715, rounded by adding 0x8000 and shifted right by 15. For
        /// example, 3.91 gives 1000, then 209715000, 209747768 and finally 6400, which GetIn reads
        /// back as 3.91. Results above 0xFFFF are capped.
        /// </summary>
        public static ushort SetIn(double i)
        {
            if (Math.Abs(i - 40) < 0.0001)
                return 0xFFFF;
            else
            {
                int r = (int)(i * 256);
                r *= 209715;
                if (r >= 0x4000)
                {
                    r += 0x8000;
                }

                r >>= 15;

                if (r > 0xFFFF)
                {
                    r = 0xFFFF;
                }

                return (ushort)r;
            }
        }

        /// <summary>
        /// Bit 15 set means thousands: 0x8100 gives 1 * 1000 = 1000. When it is clear, the low 15
        /// bits are plain 8.8 fixed point.
        /// </summary>
        public static double GetFactor(ushort factor)
        {
            int temp = factor.SetBit(15, false);
            if (factor.GetBit(15))
            {
                int k = 1000;
                return Math.Round(temp / 256.0,2) * k;
            }
            else
            {
                return Math.Round(temp / 256.0, 2);
            }
        }

        /// <summary>
        /// Factors above 128 no longer fit 15 bits of 8.8, so they are divided by 1000 and flagged
        /// with bit 15: 1500 gives 384, stored as 0x8180. Exactly 128000 becomes 0xFFFF, which
        /// GetFactor reads as 127.996, rounded to 128, times 1000.
        /// </summary>
        public static ushort SetFactor(double factor)
        {
            if (factor == 128000)
            {
                return 0xFFFF;
            }

            if (factor > 128)
            {
                ushort value = (ushort)((factor * 256) / 1000);
                return value.SetBit(15, true);
            }
            return (ushort)(factor * 256);
        }

        public static double GetUstavka40(ushort value)
        {
            double d = value / 65535.0 * 40;
            return Math.Round(d, 2);
        }

        /// <summary>
        /// Unlike the 100 and 5 scales, the tolerance here is 0.01, so 39.995 is also stored as
        /// 0xFFFF.
        /// </summary>
        public static ushort SetUstavka40(double value)
        {
            if (Math.Abs(value - 40) < 0.01)
            {
                return 0xFFFF;
            }

            return (ushort)(value / 40 * 65535);

        }

        public static double GetUstavka8(ushort value)
        {
            double d = value / 65535.0 * 8;
            return Math.Round(d, 2);
        }

        public static ushort SetUstavka8(double value)
        {
            if (Math.Abs(value - 8) < 0.01)
            {
                return 0xFFFF;
            }

            return (ushort)(value / 8 * 65535);

        }


        public static double GetKthFull(ushort value)
        {
            var key = value.GetBit(15) ? 1000 : 1;
            value = value.SetBit(15, false);
            return Math.Round(value/256.0, 2) * key;
        }

        /// <summary>
        /// Uses the same encoding as SetFactor, with a 0.01 tolerance on the 128000 cap. For
        /// example, 200 gives 0.2 * 256 = 51.2, stored as 51 with bit 15 set, which GetKthFull
        /// reads back as 0.2 * 1000 = 200.
        /// </summary>
        public static ushort SetKthFull(double value)
        {
            if (Math.Abs(value - 128000) < 0.01)
            {
                return 0xFFFF;
            }
            if (value > 128)
            {
                value = value / 1000;
                ushort temp = (ushort)(value * 256);
                return temp.SetBit(15, true);
            }
            return (ushort) (value*256);
        }
        #endregion
        #endregion
        #region analog
        #region analog

        /// <summary>
        /// Formats raw readings as strings with a unit suffix. Most scale by 256 and pass through
        /// DoubleToString3, which adds a thousand or million prefix.
        /// </summary>
        public static class Analog
        {
            /// <summary>
            /// Readings below 33 show 0. Otherwise the result is value * 4000 / 65536, so 33 gives
            /// 2.01 and 65536 gives 4000.
            /// </summary>
            public static string ShowPercent(int value)
            {
                string per = "%Iб";
                if (value < 33)
                {
                    return System.Convert.ToString(0) + " " + per;
                }
                else
                {
                    double i = (value * 100) * 40d / (65536.0);
                    return System.Convert.ToString(Math.Round(i,2)) + " " + per;
                }
            }

            /// <summary>
            /// The cast to short reads words from 0x8000 up as negative: 0xFF00 gives -256, which
            /// becomes -1.
            /// </summary>
            public static string GetQt(ushort value)
            {
                return DoubleToString3((short)value / 256.0) + "%";
            }

            public static string GetQ(ushort value)
            {
                return DoubleToString3(value / 256.0) + "%";
            }

            public static string GetCosF(ushort value)
            {
                return DoubleToString3((short)value / 256.0);
            }
            public static string GetCosF801(int value)
            {
                return DoubleToString3((short)value / 256.0);
            }

            /// <summary>
            /// Scales by 40 * 256 / 536870912: with koef 1, 65536 gives 1.25.
            /// </summary>
            private static string GetPower(double value, double koef)
            {
                return DoubleToString3((value * 40 * 256 * koef) / 536870912.0);
            }

            public static string GetQ(int value, double koef)
            {
                return GetPower(value, koef) + "вар";
            }

            public static string GetP(int value, double koef)
            {
                return GetPower(value, koef) + "Вт";
            }

            /// <summary>
            /// A component equal to 0x7FFF is shown as dashes instead of a number. Both products
            /// are computed first but are used only when not dashed. For example, p = 256 with ktn
            /// and ittl of 1 gives 10.
            /// </summary>
            public static string GetFullPower(short p, short q, double ktn, double ittl)
            {
                var activePower = (p * ktn * ittl * 10) / 256;
                var reactivePower = (q * ktn * ittl * 10) / 256;

                if (p == 0x7FFF && q == 0x7FFF)
                {
                    return "------ , ------";
                }

                if (p == 0x7FFF)
                {
                    return "------ , " + DoubleToString3(reactivePower) + "Вар";
                }
                if (q == 0x7FFF)
                {
                    return DoubleToString3(activePower) + " Вт, ------";
                }
                return DoubleToString3(activePower) + " Вт, " + DoubleToString3(reactivePower) + "Вар";
            }


            public static string GetP(double value, double koef)
            {
                return DoubleToString3(value * 40 * 256 * koef / 536870912.0) + "Вт";
            }
            #region mr750

            public static string GetQMr750(int value, double koef)
            {
                return GetPowerMr750(value, koef) + "вар";
            }

            public static string GetQMr575(int value, double koef)
            {
                return GetPowerMr575(value, koef) + "вар";
            }

            public static string GetPMr750(int value, double koef)
            {
                return GetPowerMr750(value, koef) + "Вт";
            }

            public static string GetPAJMr575(int value, double koef)
            {
                return GetPowerMr750(value, koef) + "Рн";
            }

            public static string GetPMr575(int value, double koef)
            {
                return GetPowerMr575(value, koef) + "Вт";
            }


            public static string GetF(ushort value)
            {
                return DoubleToString4(value / 256.0) + "Гц";
            }

            public static string GetF801(int value)
            {
                return DoubleToString4(value / 256.0) + "Гц";
            }

            public static string GetSignF(Int16 value)
            {
                return DoubleToString3((double)value / 256.0) + "Гц";
            }

            public static string GetF(Int16 value)
            {
                return DoubleToString3((double)value / 256.0) + "Гц";
            }
           
            /// <summary>
            /// The raw word times koef is divided by 256 and floored, then divided by 256 again, so
            /// 256 with koef 40 gives 40 and then 0.15625. GetI901 divides by 128 at the end, and
            /// GetISmall rounds up with Math.Ceiling instead.
            /// </summary>
            public static string GetI(ushort value, double koef)
            {
                var floorValue = Math.Floor(((double)value*koef)/256.0);
                return DoubleToString3(floorValue / 256.0) + "А";
            }

            public static string GetIBig(int value, double koef)
            {
                var floorValue = Math.Floor(((double)value * koef) / 256.0);
                return DoubleToString3(floorValue / 256.0) + "А";
            }

            public static string GetI901(ushort value, double koef)
            {
                var floorValue = Math.Floor(((double)value * koef) / 256.0);
                return DoubleToString3(floorValue / 128.0) + "А";
            }

            public static string GetI801(int value, double koef)
            {
                var floorValue = Math.Floor(((double)value * koef) / 256.0);
                return DoubleToString3(floorValue / 256.0) + "А";
            }

            /// <summary>
            /// Raw values below 29 show 0 only when u is 0. Otherwise the value is scaled to 40 *
            /// value / 65536 and multiplied by s / (√3 · u) · 1000.
            /// </summary>
            public static string GetI801Diff(int value,double s,double u)
            {
                if (value < 29 && u == 0)
                    return 0.ToString() + "A";

                double In = 40.0 * value / 65536.0;
                double pridel = (s / (Math.Sqrt(3) * u))* 1000;
                double returnValue = In * pridel;
                return DoubleToString3(returnValue) + "А";
            }

            public static string GetISmall(ushort value, double koef)
            {
                var floorValue = Math.Ceiling(((double)value * koef) / 256.0);
                floorValue = floorValue / 256.0;
                return DoubleToString3(floorValue) + "A";
            }

            /// <summary>
            /// Only the product is floored before the 8.8 scaling: value 1000 with koef 1.5 gives
            /// 1500, then 5.859375.
            /// </summary>
            public static string GetU(ushort value, double koef)
            {
                var floorValue = Math.Floor((value * koef));
                return DoubleToString3(floorValue / 256.0) + "В";
            }

            public static string GetUBig(int value, double koef)
            {
                var floorValue = Math.Floor((value * koef));
                return DoubleToString3(floorValue / 256.0) + "В";
            }

            public static string GetU801(int value, double koef)
            {
                var floorValue = Math.Floor((value * koef));
                return DoubleToString3(floorValue / 256.0) + "В";
            }

            public static string GetUdouble(double value)
            {
                return DoubleToString3(value / 256.0) + "В";
            }


            private static string GetPowerMr750(int value, double koef)
            {
                return DoubleToString3((double) value * koef / 65536.0);
            }

            private static string GetPowerMr575(int value, double koef)
            {
                return DoubleToString3((double) value * koef);
            }
            #endregion

            /// <summary>
            /// Math.Abs lets negative values take the prefixes too: -2500 is divided by 1000 before
            /// formatting. Values of 1000 or less get a trailing space in place of a prefix.
            /// </summary>
            public static string DoubleToString3(double value)
            {
                if (Math.Abs(value) > 1000000)
                    return string.Format("{0} М", (value / 1000000).NumberToThreeChar());
                else if (Math.Abs(value) > 1000)
                    return string.Format("{0} к", (value / 1000).NumberToThreeChar());

                return value.NumberToThreeChar().ToString() + " ";
            }

            /// <summary>
            /// Unlike DoubleToString3, this compares the signed value, so negative values never get
            /// a prefix.
            /// </summary>
            public static string DoubleToString4(double value)
            {
                if (value > 1000000)
                    return string.Format("{0} М", (value / 1000000).NumberToFourChar());
                else if (value > 1000)
                    return string.Format("{0} к", (value / 1000).NumberToFourChar());

                return value.NumberToFourChar().ToString() + " ";
            }

            public static string GetIrzt(ushort value, double tt, double koefNom)
            {
                // The word is read as short, as in GetQt, so the result is signed before it is
                // multiplied by tt and koefNom.
                var floorValue = Math.Floor((((short)value) * tt * koefNom) / 256.0);
                return DoubleToString3(floorValue / 256.0) + "А";
            }
            public static string GetUrzt(ushort value, double koef)
            {
                // The product is truncated to an unsigned integer before the 400 / 65536 scale:
                // 16384 with koef 1 gives 100.
                return DoubleToString3((uint)(value * koef) * 400 / 65536.0)+ "В";
            }

            /// <summary>
            /// Each part is scaled by 256 / 5 and by ktn / ittl, floored and divided by 256, so r =
            /// 5 with equal ratios gives 1. The sign of x is printed apart from its magnitude. A
            /// single prefix applies to both parts, chosen when either passes 1000 or 1000000.
            /// GetZint and GetZ801 do the same with 10240 in place of 5.
            /// </summary>
            public static string GetZ(double r, double x, double ktn, double ittl)
            {
                var rv = Math.Floor((((256 * r) / 5))*(ktn/ittl))/256.0;

                var xv = Math.Floor((((256 * x) / 5)) * (ktn / ittl))/256.0;

                string sign = xv >= 0 ? "+" : "-";
                xv = Math.Abs(xv);
                if (rv > 1000000 || xv > 1000000)
                    return string.Format("{0} {1}j{2} МОм", (rv / 1000000).NumberToThreeChar(), sign, (xv / 1000000).NumberToThreeChar());
                else if (rv > 1000 || xv > 1000)
                    return string.Format("{0} {1}j{2} кОм", (rv / 1000).NumberToThreeChar(), sign, (xv / 1000).NumberToThreeChar());

                return string.Format("{0} {1}j{2} Ом", rv.NumberToThreeChar(), sign, xv.NumberToThreeChar());
            }

            public static string GetZint(double r, double x, double ktn, double ittl)
            {
                var rv = Math.Floor((((256 * r) / 10240)) * (ktn / ittl)) / 256.0;

                var xv = Math.Floor((((256 * x) / 10240)) * (ktn / ittl)) / 256.0;

                string sign = xv >= 0 ? "+" : "-";
                xv = Math.Abs(xv);
                if (rv > 1000000 || xv > 1000000)
                    return string.Format("{0} {1}j{2} МОм", (rv / 1000000).NumberToThreeChar(), sign, (xv / 1000000).NumberToThreeChar());
                else if (rv > 1000 || xv > 1000)
                    return string.Format("{0} {1}j{2} кОм", (rv / 1000).NumberToThreeChar(), sign, (xv / 1000).NumberToThreeChar());

                return string.Format("{0} {1}j{2} Ом", rv.NumberToThreeChar(), sign, xv.NumberToThreeChar());
            }

            public static string GetZ801(double r, double x, double ktn, double ittl)
            {
                var rv = Math.Floor((((256 * r) / 10240)) * (ktn / ittl)) / 256.0;

                var xv = Math.Floor((((256 * x) / 10240)) * (ktn / ittl)) / 256.0;

                string sign = xv >= 0 ? "+" : "-";
                xv = Math.Abs(xv);
                if (rv > 1000000 || xv > 1000000)
                    return string.Format("{0} {1}j{2} МОм", (rv / 1000000).NumberToThreeChar(), sign, (xv / 1000000).NumberToThreeChar());
                else if (rv > 1000 || xv > 1000)
                    return string.Format("{0} {1}j{2} кОм", (rv / 1000).NumberToThreeChar(), sign, (xv / 1000).NumberToThreeChar());

                return string.Format("{0} {1}j{2} Ом", rv.NumberToThreeChar(), sign, xv.NumberToThreeChar());
            }

            public static string GetResist(Int16 param, double koeftt, double koeftn)
            {
                // 0x7FFF and -0x8000 are the two extremes of Int16, and both are shown as dashes.
                if (param == 0x7FFF|| param == -0x8000)
                    return "-----";
                var returnValue = Math.Floor((256 * param / 5.0) * koeftn / koeftt);
                return DoubleToString3(returnValue / 256) + "Ом";
            }

            /// <summary>
            /// Gives two decimals of 8.8 fixed point: 1280 gives 5.
            /// </summary>
            public static string GetOmp(ushort value)
            {
                return Math.Round(value / 256.0,2) + " км";
            }
        }

        #endregion
        #endregion
    }
}

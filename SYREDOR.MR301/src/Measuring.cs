using System;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Полная шкала уставки в сотых: слово 0xFFFF соответствует 40,00 (K_4000) или 40,01 (K_4001)
    /// </summary>
    public enum ConstraintKoefficient
    {
        K_4000 = 4000,
        K_4001 = 4001
    }

    /// <summary>
    /// Пересчёт слов устройства в токи, времена и уставки
    /// </summary>
    public static class Measuring
    {
        /// <summary>
        /// Ток в амперах: слово - доля шкалы 40·ТТ для фазных входов и 5·ТТНП для остальных
        /// </summary>
        public static double GetI(ushort value, ushort tt, bool phase)
        {
            double koef = tt * (phase ? 40 : 5);
            return Math.Floor(value * koef / 256.0) / 256.0;
        }

        /// <summary>
        /// Время в мс: бит 15 выбирает шаг 100 мс вместо 10 мс
        /// </summary>
        public static ulong GetTime(ushort value)
        {
            ulong multiple = (value & 0x8000) != 0 ? 100ul : 10ul;
            return multiple * (ulong)(value & 0x7FFF);
        }

        public static ushort SetTime(ulong value)
        {
            if (value > MPZ02.TIMELIMIT)
            {
                throw new ArgumentOutOfRangeException("value", value, MPZ02.TIMELIMIT_ERROR_MSG);
            }
            // С 300000 мс 15 бит в шагах по 10 мс не хватает, берётся шаг 100 мс
            return value >= 300000 ? (ushort)(value / 100 | 0x8000) : (ushort)(value / 10);
        }

        public static double GetConstraint(ushort value, ConstraintKoefficient koef)
        {
            return Math.Round(value * ((int)koef / 100.0) / 0xFFFF, 2);
        }

        public static ushort SetConstraint(double value, ConstraintKoefficient koef)
        {
            double word = Math.Round(value * 0xFFFF / ((int)koef / 100.0));
            if (word < 0 || word > 0xFFFF)
            {
                throw new ArgumentOutOfRangeException("value", value,
                    string.Format("Введите число в диапазоне [0 - {0}]", (int)koef / 100.0));
            }
            return (ushort)word;
        }
    }
}

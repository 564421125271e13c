using System.Collections.Generic;
using System.Linq;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Тексты уставок МПЗ-02pro. Индекс в списке - значение, хранимое в устройстве; значения за
    /// концом списка MPZ02 показывает последним элементом. Тексты, которых нет в файлах устройства,
    /// - условные.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Номера входных логических сигналов: "Нет" и 16 дискретных входов
        /// </summary>
        public static List<string> Logic =>
            new List<string> { "Нет" }.Concat(Enumerable.Range(1, 16).Select(i => "Д" + i)).ToList();

        /// <summary>
        /// Бит сброшен - элемент 0, установлен - элемент 1
        /// </summary>
        public static List<string> Forbidden => new List<string> { "Запрещено", "Разрешено" };

        /// <summary>
        /// Бит установлен - элемент 0, сброшен - элемент 1
        /// </summary>
        public static List<string> Control => new List<string> { "Разрешено", "Запрещено" };

        /// <summary>
        /// Сигналы выходных реле и индикаторов
        /// </summary>
        public static List<string> All =>
            new List<string> { "Нет" }.Concat(Enumerable.Range(1, 80).Select(i => "Сигнал " + i)).ToList();

        /// <summary>
        /// Конфигурация АПВ
        /// </summary>
        public static List<string> Crat => new List<string> { "Выключено", "1 крат", "2 крата" };

        public static List<string> YesNo => new List<string> { "Нет", "Да" };

        /// <summary>
        /// Режимы токовых защит
        /// </summary>
        public static List<string> Modes => new List<string> { "Выведено", "Сигнализация", "Отключение" };

        /// <summary>
        /// Режимы внешних защит
        /// </summary>
        public static List<string> Modes2 => new List<string> { "Выведено", "Сигнализация", "Отключение" };

        /// <summary>
        /// Входы срабатывания внешних защит
        /// </summary>
        public static List<string> ExternalDefense =>
            new List<string> { "Нет" }.Concat(Enumerable.Range(1, 16).Select(i => "Д" + i)).ToList();

        /// <summary>
        /// Сигналы (биты 4..5) максимальных токовых защит
        /// </summary>
        public static List<string> TokSignalI => new List<string> { "Ia, Ib, Ic", "Сигнал 2", "Сигнал 3", "Сигнал 4" };

        /// <summary>
        /// Сигналы защит нулевой последовательности
        /// </summary>
        public static List<string> TokSignalI0 => new List<string> { "I0", "Io", "Ig", "Сигнал 4" };

        /// <summary>
        /// Сигналы защит обратной последовательности
        /// </summary>
        public static List<string> TokSignalI2 => new List<string> { "I2", "Сигнал 2", "Сигнал 3", "Сигнал 4" };

        /// <summary>
        /// Характеристика ступени: бит 12 сброшен - элемент 0
        /// </summary>
        public static List<string> FeatureI => new List<string> { "Независимая", "Зависимая" };

        /// <summary>
        /// Биты канала выходной логики: не больше 80 (5 слов канала)
        /// </summary>
        public static List<string> Output => OutputSignals;

        /// <summary>
        /// Названия битов канала выходной логики; столько же, сколько в Output
        /// </summary>
        public static List<string> OutputSignals =>
            Enumerable.Range(1, 80).Select(i => "Сигнал " + i).ToList();
    }
}

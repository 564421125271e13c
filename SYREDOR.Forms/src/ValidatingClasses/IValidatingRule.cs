using System;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses
{
    /// <summary>
    /// Обертка для создания правила вводимых данных.
    /// </summary>
    /// <typeparam name="T"> Тип правила. </typeparam>
    public interface IValidatingRule<T> : IValidatingRule where T : struct, IComparable<T>
    {
        /// <summary>
        /// Валидность вводимого в ячейку или контрол значения.
        /// </summary>
        /// <param name="value"> Вводимое значение. </param>
        /// <returns> Валидно или нет. </returns>
        bool IsValid(T value);

        /// <summary>
        /// Процесс преобразования введенного в ячейку или контрол строкового значения об абстрактному типу правила,
        /// например: "10" в byte;
        /// </summary>
        /// <param name="value"> Введенное строка.</param>
        /// <returns> Преобразованное значение.</returns>
        T Parse(string value);

        /// <summary>
        /// Минимально возможное значение.
        /// </summary>
        T Min { get; }

        /// <summary>
        /// Максимально возможное значение.
        /// </summary>
        T Max { get; }
    }
}

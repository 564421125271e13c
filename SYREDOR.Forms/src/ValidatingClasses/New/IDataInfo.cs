using System.Collections.Generic;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New
{
    /// <summary>
    /// Базовый интерфейс, описывающий ячейку или контрол из которого она создается.
    /// </summary>
    public interface IDataInfo
    {
        /// <summary>
        /// Тип ячейки или контрола к которому применим этот интерфейс.
        /// </summary>
        ColumnsType ColumnType { get; }

        /// <summary>
        /// Список возможных значений, т.е. значений которые пользователь волен выбирать, в комбо, кнопках-переключателях,..."
        /// </summary>
        List<string> Items { get; }

        /// <summary>
        /// Ограничитель вводимых в ячейку или контрол значений.
        /// </summary>
        IValidatingRule Rule { get; }
    }
}

using System;

namespace SYREDOR.Forms.ValidatingClasses.New.GroupOfSetpoints
{
    /// <summary>
    /// Интерфейс, описывающий разделитель двух групп.
    /// </summary>
    public interface ISetpointsSelector
    {
        /// <summary>
        /// Событие, порождаемое при выборе вкладки "основная" или "резервная".
        /// </summary>
        event Action OnSelect;

        /// <summary>
        /// Событие, порождаемое при нажатии кнопки "копировать в список".
        /// </summary>
        event Action NeedCopyGroup;

        /// <summary>
        /// Текущая группа - 0 - основная, 1 - резервная
        /// </summary>
        int SelectedGroup { get; set; }

        /// <summary>
        /// Количество групп для выбора
        /// </summary>
        int GroupCount { get; }

        /// <summary>
        /// Сообщение для пользователя, описывающее причину, по которой конкретная группа не может быть выбрана,
        /// , например: "Синхронизм включен, переключение запрещено"
        /// </summary>
        /// <param name="number"> Номер группы, о которой нужна информация. </param>
        string GetErrorMeessage(int number);
    }
}

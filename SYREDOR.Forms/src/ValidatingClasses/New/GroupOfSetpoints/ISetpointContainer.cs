using SYREDOR.Devices.Structures;

namespace SYREDOR.Forms.ValidatingClasses.New.GroupOfSetpoints
{
    /// <summary>
    /// Общий интерфейс для всех контейнеров
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ISetpointContainer<T> where T : StructBase
    {
        /// <summary>
        /// Структуры-источники данных для контролов обеих групп.
        /// </summary>
        T[] Setpoints { get; set; }
    }
}

using SYREDOR.Devices.Structures;

namespace SYREDOR.Forms.ValidatingClasses.New
{
    /// <summary>
    /// Интерфейс, реализуемый классом-контейнером для дгв.
    /// </summary>
    /// <typeparam name="T"> Структура-источник данных для дгв </typeparam>
    public interface IDgvRowsContainer<T> where T : StructBase
    {
        /// <summary>
        /// Структуры-источники данных для строк дгв которых должно хватить обеим группам.
        /// </summary>
        T[] Rows { get; set; }
    }
}

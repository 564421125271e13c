namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    /// <summary>
    /// Интерфейс, описывающий ячейку.
    /// </summary>
    public interface IColumnInfo : IDataInfo
    {
        /// <summary>
        /// Определяет в какой строке какие поля доступны для редактирования, ни чем больше.
        /// </summary>
        bool[] Enabled { get; }
    }
}

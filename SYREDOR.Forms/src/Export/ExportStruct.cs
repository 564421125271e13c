namespace SYREDOR.Forms.Export
{
    /// <summary>
    /// Структуры для экспорта
    /// </summary>
    public enum ExportStruct
    {
        /// <summary>
        /// Добавить все
        /// </summary>
        ALL = 0,
        /// <summary>
        /// Группа 1
        /// </summary>
        GROUP1,
        /// <summary>
        /// Группа 2
        /// </summary>
        GROUP2,
        /// <summary>
        /// Группа 3
        /// </summary>
        GROUP3,
        /// <summary>
        /// Группа 4
        /// </summary>
        GROUP4,
        /// <summary>
        /// Группа 5
        /// </summary>
        GROUP5,
        /// <summary>
        /// Группа 6
        /// </summary>
        GROUP6
    }
}

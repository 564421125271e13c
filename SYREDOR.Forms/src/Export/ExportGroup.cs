using System.ComponentModel;

namespace SYREDOR.Forms.Export
{
    /// <summary>
    /// Группы структур для экспорта
    /// </summary>
    public enum ExportGroup : int
    {
        /// <summary>
        /// Структуры основной группы уставок
        /// </summary>
        [DefaultValue(false)]
        MAIN,
        /// <summary>
        /// Структуры основной и резервной групп уставок
        /// </summary>
        [DefaultValue(false)]
        MAIN_RESERVE,
        /// <summary>
        /// Структуры резервной группы уставок
        /// </summary>
        [DefaultValue(false)]
        RESERVE
    }
}

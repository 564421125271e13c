/*
 * Names the kinds of cells and controls that IDataInfo.ColumnType reports, with explicit numbers
 * running 0 to 11.
 */
namespace SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos
{
    /// <summary>
    /// Типы ячеек и контролов.
    /// </summary>
    public enum ColumnsType
    {
        NAME = 0,
        TEXT = 1,
        COMBO = 2,
        COLOR = 3,
        CHEACK = 4,
        VALIDATOR = 5,
        MULTI_COMBO = 6,
        MULTI_TEXT = 7,
        CONTROL_COMBO = 8,
        DEPENDENT_COMBO = 9,
        UPDOWNTEXT = 10,
        IP = 11
    }
}

namespace SYREDOR.Forms.ValidatingClasses.New.ControlInfos
{
    /// <summary>
    /// Интерфейс, описывающий контрол.
    /// </summary>
    public interface IControlInfo : IDataInfo
    {
        /// <summary>
        /// Текущий контрол, для особых случаев, т.е. например если нужно изменить его состояния.
        /// Для множественных контролов текущим контролом будет поле в первой по счету ячейке.
        /// </summary>
        object CurrentControl { get; }
    }
}

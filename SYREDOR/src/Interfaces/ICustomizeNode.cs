namespace SYREDOR.Interfaces
{
    /// <summary>
    /// обработчик события на переименование
    /// </summary>
    public delegate void CustomNodeTextHandler(object sender, CustomNodeTextEventArgs e);
    /// <summary>
    /// интерфейс который переопределяет название в дереве
    /// </summary>
    public interface ICustomizeNode
    {
        event CustomNodeTextHandler CustomNodeTextChanged;
    }
}

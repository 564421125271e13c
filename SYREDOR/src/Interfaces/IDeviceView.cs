namespace SYREDOR.Interfaces
{
    /// <summary>
    /// Устройство, отображаемое в дереве проекта
    /// </summary>
    public interface IDeviceView : INodeView
    {
    }

    /// <summary>
    /// Объект со сведениями об устройстве
    /// </summary>
    public interface IDeviceInfo
    {
    }
}

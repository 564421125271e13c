namespace SYREDOR.MR301
{
    /// <summary>
    /// Состояние входа в канале входной логики; имя пишется в XML
    /// </summary>
    public enum LogicState
    {
        Нет,
        Да,
        Инверс
    }
}

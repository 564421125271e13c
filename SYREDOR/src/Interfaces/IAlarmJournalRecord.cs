namespace SYREDOR.Interfaces
{
    /// <summary>
    /// Запись журнала аварий
    /// </summary>
    public interface IAlarmJournalRecord
    {
        string Time { get; }
        string Msg { get; }
        string Type { get; }
        string Val1 { get; }
        string Val2 { get; }
        ushort NumAlarm { get; set; }
    }
}

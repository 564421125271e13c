namespace SYREDOR.Forms.ValidatingClasses.New.Validators.TurnOff
{
    /// <summary>
    /// Правило отключения ячеек Indexes по значению в столбце Column.
    /// </summary>
    public interface ITurnOffRule
    {
        int Column { get; }

        int[] Indexes { get; }

        bool Main { get; }

        bool IsNeedTurnOff(object value);
    }
}

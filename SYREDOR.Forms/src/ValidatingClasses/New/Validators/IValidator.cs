namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    /// <summary>
    /// Валидатор, связывающий структуру с элементами управления.
    /// </summary>
    public interface IValidator
    {
        object Get();

        void Set(object data);

        void Reset();

        bool Check(out string message, bool write);

        bool CheckStruct(object data, bool write, bool visible);
    }
}

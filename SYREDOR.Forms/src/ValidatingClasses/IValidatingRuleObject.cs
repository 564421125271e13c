namespace SYREDOR.Forms.ValidatingClasses
{
    /// <summary>
    /// Правило вводимых данных без указания типа (значения упакованы в object).
    /// </summary>
    public interface IValidatingRule
    {
        /// <summary>
        /// Текст подсказки при неверном значении.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// true - клавишу нужно заблокировать.
        /// </summary>
        bool IsValidKey(char key);

        bool IsValid(string value);

        object Parse(string value);

        object Min { get; }

        object Max { get; }
    }
}

using System.Collections;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    /// <summary>
    /// Интерфейс для данных, реализовавиших эмулятор битового поля bam.
    /// </summary>
    public interface IBitField
    {
        /// <summary>
        /// Битовое поле.
        /// </summary>
        BitArray Bits { get; set; }
    }
}

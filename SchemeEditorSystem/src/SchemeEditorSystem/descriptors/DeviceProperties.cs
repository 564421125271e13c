
namespace SchemeEditorSystem.descriptors
{
    /// <summary>
    /// Ориентация выводов на логич.элементе
    /// </summary>
    public enum PinOrientation
    {
        /// <summary>
        /// Вывод - вход этого элемента         (лево)
        /// </summary>
        PO_LEFT,
        /// <summary>
        /// Вывод - выход этого элемента        (право)
        /// </summary>
        PO_RIGHT
    }

    /// <summary>
    /// "Форма" вывода элемента. Т.е. есть или нет уголка на нем.
    /// </summary>
    public enum PinType
    {
        /// <summary>
        /// PT_DIRECT is the default value, so a new pin has the plain form until set otherwise.
        /// </summary>
        PT_DIRECT,
        /// <summary>
        /// Inverse pins are drawn with the corner mark described above.
        /// </summary>
        PT_INVERSE
    }
}

using System.ComponentModel;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Формат листа
    /// </summary>
    public enum SheetFormat
    {
        /// <summary>
        /// A4 портретный
        /// </summary>
        [DescriptionAttribute("A4 портретный")]
        A4_P,
        /// <summary>
        /// А4 ландшафтный
        /// </summary>
        [DescriptionAttribute("А4 альбомный")]
        A4_L,
        /// <summary>
        /// A3 портретный
        /// </summary>
        [DescriptionAttribute("A3 портретный")]
        A3_P,
        /// <summary>
        /// А3 ландшафтный
        /// </summary>
        [DescriptionAttribute("А3 альбомный")]
        A3_L,
        /// <summary>
        /// A2 портретный
        /// </summary>
        [DescriptionAttribute("A2 портретный")]
        A2_P,
        /// <summary>
        /// А2 ландшафтный
        /// </summary>
        [DescriptionAttribute("А2 альбомный")]
        A2_L,
        /// <summary>
        /// A1 портретный
        /// </summary>
        [DescriptionAttribute("A1 портретный")]
        A1_P,
        /// <summary>
        /// А1 ландшафтный
        /// </summary>
        [DescriptionAttribute("А1 альбомный")]
        A1_L,
        /// <summary>
        /// A0 портретный
        /// </summary>
        [DescriptionAttribute("A0 портретный")]
        A0_P,
        /// <summary>
        /// А0 ландшафтный
        /// </summary>
        [DescriptionAttribute("А0 альбомный")]
        A0_L
    }
}

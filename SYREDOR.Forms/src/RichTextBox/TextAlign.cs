/*
 * Rich text alignments start at 1, so default(TextAlign) names no member.
 */
namespace SYREDOR.Forms.RichTextBox
{
    public enum TextAlign
    {
        Left = 1,
        Right = 2,
        Center = 3,
        Justify = 4
    }
}

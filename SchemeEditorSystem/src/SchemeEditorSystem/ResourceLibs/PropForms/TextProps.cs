using System.Windows.Forms;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Надпись на схеме (text); в программу устройства не входит.
    /// </summary>
    public class TextProps : PropFormBase
    {
        private readonly TextBox _text;

        public TextProps() : base("Надпись")
        {
            _text = AddRow("Текст", new TextBox { Name = "text", Multiline = true, Height = 60 });
        }

        protected override void LoadDesc(BlockDesc desc)
        {
            _text.Text = Get(desc, "text", string.Empty);
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            desc.userData["text"] = _text.Text;
            return true;
        }
    }
}

using System.Windows.Forms;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Умножение: сдвиг результата вправо (shiftR).
    /// </summary>
    public class MulDivProps : PropFormBase
    {
        private readonly NumericUpDown _shiftR;

        public MulDivProps() : base("Умножение")
        {
            _shiftR = AddRow("Сдвиг вправо", new NumericUpDown { Name = "shiftR", Minimum = 0, Maximum = 15 });
        }

        protected override void LoadDesc(BlockDesc desc)
        {
            _shiftR.Value = GetNumber(desc, "shiftR", _shiftR);
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            desc.userData["shiftR"] = _shiftR.Value.ToString("0");
            return true;
        }
    }
}

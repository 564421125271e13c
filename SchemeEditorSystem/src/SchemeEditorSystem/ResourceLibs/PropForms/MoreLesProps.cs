using System.Windows.Forms;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Сравнение (&gt;, &lt;): сдвиг вправо (shiftR) и уставка возврата (ustavkaVozvr).
    /// </summary>
    public class MoreLesProps : PropFormBase
    {
        private readonly NumericUpDown _shiftR;
        private readonly NumericUpDown _ustavka;

        public MoreLesProps() : base("Сравнение")
        {
            _shiftR = AddRow("Сдвиг вправо", new NumericUpDown { Name = "shiftR", Minimum = 0, Maximum = 15 });
            _ustavka = AddRow("Уставка возврата", new NumericUpDown { Name = "ustavkaVozvr", Minimum = 0, Maximum = 65535 });
        }

        protected override void LoadDesc(BlockDesc desc)
        {
            _shiftR.Value = GetNumber(desc, "shiftR", _shiftR);
            _ustavka.Value = GetNumber(desc, "ustavkaVozvr", _ustavka);
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            desc.userData["shiftR"] = _shiftR.Value.ToString("0");
            desc.userData["ustavkaVozvr"] = _ustavka.Value.ToString("0");
            return true;
        }
    }
}

using System.Windows.Forms;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// 16-разрядный мультиплексор: число входов данных и адрес. Входы данных 1..N, за ними вход
    /// выбора Y, один выход; mask = N - 1 (так её читает восстановление из программы устройства),
    /// count = N.
    /// </summary>
    public class MS16Props : PropFormBase
    {
        private readonly NumericUpDown _count;
        private readonly NumericUpDown _addr;

        public MS16Props() : base("Мультиплексор 16-разрядный")
        {
            _count = AddRow("Число входов", new NumericUpDown { Name = "count", Minimum = 2, Maximum = 16 });
            _addr = AddRow("Адрес", new NumericUpDown { Name = "addr", Minimum = 0, Maximum = 15 });
        }

        protected override void LoadDesc(BlockDesc desc)
        {
            _count.Value = GetNumber(desc, "count", _count);
            _addr.Value = GetNumber(desc, "addr", _addr);
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            int count = (int)_count.Value;
            desc.userData["count"] = count.ToString();
            desc.userData["mask"] = (count - 1).ToString();
            desc.userData["addr"] = _addr.Value.ToString("0");
            desc.listPinDesc.Clear();
            desc.AddPin(string.Empty, PinType.PT_DIRECT, PinOrientation.PO_RIGHT, 1);
            for (int i = 1; i <= count; i++) desc.AddPin(string.Empty, PinType.PT_DIRECT, PinOrientation.PO_LEFT, i);
            desc.AddPin("Y", PinType.PT_DIRECT, PinOrientation.PO_LEFT, count + 1);
            return true;
        }
    }
}

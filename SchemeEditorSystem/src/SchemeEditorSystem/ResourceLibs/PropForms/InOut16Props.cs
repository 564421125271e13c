using System.Collections.Generic;
using System.Windows.Forms;
using SYREDOR.Devices;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// 16-разрядные вход (in16) и выход (out16). Вход: база 0 или 1 - значение из списка
    /// (inOutType), база 2 - константа (const). Пишет baseNum, inOutType, const, inOutName.
    /// Списки - обозначения по номерам ("Вх16.N", "Вых16.N"): названий в исходниках нет.
    /// </summary>
    public class InOut16Props : PropFormBase
    {
        private const int SignalCount = 256;
        private readonly ComboBox _base;
        private readonly ComboBox _signal;
        private readonly NumericUpDown _const;
        private string _type;

        public static List<string> InitInList()
        {
            return NumberedList("Вх16.", 0, SignalCount);
        }

        public static List<string> InitOutList()
        {
            return NumberedList("Вых16.", 0, SignalCount);
        }

        public InOut16Props(string device) : base("Вход / выход 16-разрядный")
        {
            _base = AddRow("База", new ComboBox { Name = "baseNum", DropDownStyle = ComboBoxStyle.DropDownList });
            _base.Items.AddRange(new object[] { "База 0", "База 1", "Константа" });
            _signal = AddRow("Сигнал", new ComboBox { Name = "inOutType", DropDownStyle = ComboBoxStyle.DropDownList });
            _const = AddRow("Константа", new NumericUpDown { Name = "const", Minimum = 0, Maximum = 65535 });
            _base.SelectedIndexChanged += (s, e) => FillSignals();
        }

        public InOut16Props(Device device) : this(device.DeviceType)
        {
        }

        private void FillSignals()
        {
            bool isConst = _type == "in16" && _base.SelectedIndex == 2;
            _const.Enabled = isConst;
            _signal.Enabled = !isConst;
            _signal.Items.Clear();
            _signal.Items.AddRange((_type == "in16" ? InitInList() : InitOutList()).ToArray());
            _signal.SelectedIndex = 0;
        }

        protected override void LoadDesc(BlockDesc desc)
        {
            _type = desc.TypeElem;
            _base.Enabled = _type == "in16";
            int baseNum, type;
            int.TryParse(Get(desc, "baseNum", "0"), out baseNum);
            int.TryParse(Get(desc, "inOutType", "0"), out type);
            _base.SelectedIndex = baseNum >= 0 && baseNum < _base.Items.Count ? baseNum : 0;
            FillSignals();
            _signal.SelectedIndex = type >= 0 && type < _signal.Items.Count ? type : 0;
            _const.Value = GetNumber(desc, "const", _const);
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            if (_type == "in16")
            {
                desc.userData["baseNum"] = _base.SelectedIndex.ToString();
                if (_base.SelectedIndex == 2)
                {
                    desc.userData["const"] = _const.Value.ToString("0");
                    desc.userData["inOutName"] = desc.userData["const"];
                    return true;
                }
            }
            desc.userData["inOutType"] = _signal.SelectedIndex.ToString();
            desc.userData["inOutName"] = (string)_signal.SelectedItem;
            return true;
        }
    }
}

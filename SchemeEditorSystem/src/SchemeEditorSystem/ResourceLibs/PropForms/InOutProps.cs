using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using SYREDOR.Devices;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Вход (in), выход (out) и записи в журналы (journal, journalA): сигнал устройства из его
    /// списка. Пишет baseNum (только вход), inOutType - номер сигнала в списке, inOutName - его
    /// название (подпись стрелки на схеме).
    /// Названий сигналов устройств в исходниках нет, поэтому списки - обозначения по номерам:
    /// "ВхБ.N" (база Б, сигнал N), "ВыхN", "ЖСN", "ЖАN".
    /// </summary>
    public class InOutProps : PropFormBase
    {
        private const int SignalCount = 256;
        private readonly string _device;
        private readonly double _version;
        private readonly ComboBox _base;
        private readonly ComboBox _signal;
        private string _type;

        public static List<string> InitDictionary(string device, string deviceConfig, double version)
        {
            return InitInList(device, 0, version, deviceConfig);
        }

        public static List<string> InitInList(string device, int baseNum, double version, string deviceConfig)
        {
            return NumberedList("Вх" + baseNum + ".", 0, SignalCount);
        }

        public static List<string> InitOutList(string device, double version)
        {
            return NumberedList("Вых", 0, SignalCount);
        }

        public static List<string> InitJournalList(string prefix, int count)
        {
            return NumberedList(prefix, 1, count);
        }

        public InOutProps(string device) : this(device, 0)
        {
        }

        public InOutProps(Device device) : this(device.DeviceType, ParseVersion(device.DeviceVersion))
        {
        }

        private InOutProps(string device, double version) : base("Вход / выход")
        {
            _device = device;
            _version = version;
            _base = AddRow("База", new ComboBox { Name = "baseNum", DropDownStyle = ComboBoxStyle.DropDownList });
            for (int i = 0; i <= 4; i++) _base.Items.Add("База " + i);
            _signal = AddRow("Сигнал", new ComboBox { Name = "inOutType", DropDownStyle = ComboBoxStyle.DropDownList });
            _base.SelectedIndexChanged += (s, e) => FillSignals();
        }

        private static double ParseVersion(string version)
        {
            double result;
            double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }

        private List<string> GetList()
        {
            switch (_type)
            {
                case "in":
                    return InitInList(_device, _base.SelectedIndex, _version, string.Empty);
                case "journal":
                    return InitJournalList("ЖС", 100);
                case "journalA":
                    return InitJournalList("ЖА", 100);
                default:
                    return InitOutList(_device, _version);
            }
        }

        private void FillSignals()
        {
            _signal.Items.Clear();
            _signal.Items.AddRange(GetList().ToArray());
            _signal.SelectedIndex = 0;
        }

        protected override void LoadDesc(BlockDesc desc)
        {
            _type = desc.TypeElem;
            _base.Enabled = _type == "in";
            int baseNum, type;
            int.TryParse(Get(desc, "baseNum", "0"), out baseNum);
            int.TryParse(Get(desc, "inOutType", "0"), out type);
            _base.SelectedIndex = baseNum >= 0 && baseNum < _base.Items.Count ? baseNum : 0;
            FillSignals();
            _signal.SelectedIndex = type >= 0 && type < _signal.Items.Count ? type : 0;
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            if (_type == "in") desc.userData["baseNum"] = _base.SelectedIndex.ToString();
            desc.userData["inOutType"] = _signal.SelectedIndex.ToString();
            desc.userData["inOutName"] = (string)_signal.SelectedItem;
            return true;
        }
    }
}

using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Таймер: тип (timerType), время в секундах (time, пишется в текущей культуре, шаг 0,01 с)
    /// и инверсия входа и выхода.
    /// </summary>
    public class TimerProps : PropFormBase
    {
        private readonly ComboBox _type;
        private readonly TextBox _time;

        /// <summary>
        /// Названия типов таймера по номеру timerType (номер - старший байт команды, 0..255).
        /// Названий из документации устройства в исходниках нет: это обозначения "Тип N".
        /// </summary>
        public static List<string> InitList()
        {
            return NumberedList("Тип ", 0, 256);
        }

        public TimerProps() : base("Таймер")
        {
            _type = AddRow("Тип", new ComboBox { Name = "timerType", DropDownStyle = ComboBoxStyle.DropDownList });
            _type.Items.AddRange(InitList().ToArray());
            _time = AddRow("Время, с", new TextBox { Name = "time" });
            AddInversionList();
        }

        protected override void LoadDesc(BlockDesc desc)
        {
            int type;
            int.TryParse(Get(desc, "timerType", "0"), out type);
            _type.SelectedIndex = type >= 0 && type < _type.Items.Count ? type : 0;
            _time.Text = Get(desc, "time", "0");
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            double time;
            if (!double.TryParse(_time.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out time) || time < 0 || time * 100 > ushort.MaxValue)
            {
                MessageBox.Show("Время задаётся числом от 0 до 655,35 с", "Таймер", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            desc.userData["timerType"] = _type.SelectedIndex.ToString();
            desc.userData["time"] = time.ToString(CultureInfo.CurrentCulture);
            return true;
        }
    }
}

using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Devices.Structures;
using SYREDOR.Interfaces;
using SYREDOR.Kl.Structures;
using Unicon.Common.Connection;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Логическая программа, её регистры, константы и регистр SCLP и память сигнатур блока КЛ и МЛК:
    /// чтение из устройства и запись обратно области выбранной вкладки, с правками её текста. Длины
    /// областей в файлах не названы: программа - 4096 слов с 0x8000 (как образы логики других
    /// устройств), сигнатура программы - 2048 слов с 0x1600 (до 0x1E00), константы - 256 слов с
    /// 0x2000, SCLP - 8 слов с 0x0840 (до системных ошибок в 0x0848), сигнатура дискрет, реле и
    /// светодиодов - 128 слов с 0x1E00 (задаёт устройство), регистры - по их структуре.
    /// </summary>
    public class KlLogicProgramm : Form, IFormView
    {
        private const ushort LOGIC_PROG_START = 0x8000;
        private const int LOGIC_PROG_SIZE = 4096;
        private const ushort LOGIC_SIGNATURE_START = 0x1600;
        private const int LOGIC_SIGNATURE_SIZE = 2048;
        private const ushort LOGIC_CONST_START = 0x2000;
        private const int LOGIC_CONST_SIZE = 256;
        private const ushort SCLP_START = 0x0840;
        private const int SCLP_SIZE = 8;

        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly Button _readButton = new Button { Text = "Прочитать", AutoSize = true };
        private readonly Button _writeButton = new Button { Text = "Записать", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public KlLogicProgramm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(560, 440);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this._readButton, this._writeButton, this._status });
            this.Controls.Add(this._tabs);
            this.Controls.Add(buttons);
        }

        /// <summary>
        /// device - KlDevice или MLK: сущности берутся по именам их свойств
        /// </summary>
        public KlLogicProgramm(Device device) : this()
        {
            dynamic view = device;
            this.AddPage("Логическая программа", FormBinding.Sized((MemoryEntity<SomeStruct>)view.LogicProg, LOGIC_PROG_START, LOGIC_PROG_SIZE));
            this.AddPage("Сигнатура программы", FormBinding.Sized((MemoryEntity<SomeStruct>)view.LogicSignature, LOGIC_SIGNATURE_START, LOGIC_SIGNATURE_SIZE));
            this.AddPage("Сигнатура дискрет, реле и светодиодов", (MemoryEntity<SomeStruct>)view.Signature);
            this.AddPage("Регистры логической программы", (MemoryEntity<RegLogicProg>)view.RegLogicProg);
            this.AddPage("Константы", FormBinding.Sized((MemoryEntity<SomeStruct>)view.LogicProgConst, LOGIC_CONST_START, LOGIC_CONST_SIZE));
            this.AddPage("Регистр SCLP", FormBinding.Sized((MemoryEntity<SomeStruct>)view.SaveSCLP, SCLP_START, SCLP_SIZE));
        }

        private void AddPage<T>(string caption, MemoryEntity<T> entity) where T : IStruct, IStructInit, new()
        {
            TextBox text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericMonospace, 9) };
            TabPage page = new TabPage(caption) { Tag = entity };
            page.Controls.Add(text);
            this._tabs.TabPages.Add(page);
            FormBinding.Bind(this, entity, this._status, () => text.Text = Dump(entity.Slots[0].Start, entity.Value.GetValues()));
            this._readButton.Click += (sender, e) =>
            {
                if (this._tabs.SelectedTab == page)
                    entity.LoadStruct();
            };
            this._writeButton.Click += (sender, e) =>
            {
                if (this._tabs.SelectedTab != page)
                    return;
                ushort[] words = Parse(text.Text, entity.Slots[0].Start, entity.Value.GetValues());
                entity.Value.InitStruct(Common.TOBYTES(words, false));
                entity.SaveStruct();
            };
        }

        /// <summary>
        /// Слова из текста вкладки на место слов области: в каждой строке адрес первого слова до
        /// двоеточия, затем слова; длина области не меняется, нечитаемое слово или строка остаются
        /// прежними
        /// </summary>
        private static ushort[] Parse(string dump, ushort start, ushort[] words)
        {
            foreach (string line in dump.Split('\n'))
            {
                string[] parts = line.Split(':');
                if (parts.Length != 2 || !ushort.TryParse(parts[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ushort address) || address < start)
                    continue;
                string[] typed = parts[1].Split(new[] { ' ', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < typed.Length && address - start + i < words.Length; i++)
                {
                    if (ushort.TryParse(typed[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ushort word))
                        words[address - start + i] = word;
                }
            }
            return words;
        }

        /// <summary>
        /// Слова по 8 в строке с адресом первого
        /// </summary>
        private static string Dump(ushort start, ushort[] words)
        {
            StringBuilder dump = new StringBuilder();
            for (int i = 0; i < words.Length; i += 8)
            {
                dump.AppendFormat("{0:X4}: ", start + i);
                dump.AppendLine(string.Join(" ", words.Skip(i).Take(8).Select(word => word.ToString("X4"))));
            }
            return dump.ToString();
        }

        #region IFormView Members

        public virtual Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => this.GetType();

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.programming.ToBitmap();

        public string NodeName => "Логическая программа";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

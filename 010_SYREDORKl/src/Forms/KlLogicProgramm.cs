using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.Forms.Queries;
using SYREDOR.Interfaces;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Логическая программа и память сигнатур блока КЛ и МЛК: чтение из устройства и запись обратно
    /// области выбранной вкладки. Длины областей в файлах не названы: программа - 4096 слов с 0x8000
    /// (как образы логики других устройств), сигнатура программы - 2048 слов с 0x1600 (до 0x1E00),
    /// сигнатура дискрет, реле и светодиодов - 128 слов с 0x1E00 (задаёт устройство).
    /// </summary>
    public class KlLogicProgramm : Form, IFormView
    {
        private const ushort LOGIC_PROG_START = 0x8000;
        private const int LOGIC_PROG_SIZE = 4096;
        private const ushort LOGIC_SIGNATURE_START = 0x1600;
        private const int LOGIC_SIGNATURE_SIZE = 2048;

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
            this.AddPage("Логическая программа", Sized((MemoryEntity<SomeStruct>)view.LogicProg, LOGIC_PROG_START, LOGIC_PROG_SIZE));
            this.AddPage("Сигнатура программы", Sized((MemoryEntity<SomeStruct>)view.LogicSignature, LOGIC_SIGNATURE_START, LOGIC_SIGNATURE_SIZE));
            this.AddPage("Сигнатура дискрет, реле и светодиодов", (MemoryEntity<SomeStruct>)view.Signature);
            this._readButton.Click += (sender, e) => ((MemoryEntity<SomeStruct>)this._tabs.SelectedTab.Tag).LoadStruct();
            this._writeButton.Click += (sender, e) => ((MemoryEntity<SomeStruct>)this._tabs.SelectedTab.Tag).SaveStruct();
        }

        /// <summary>
        /// Задаёт длину области так же, как устройство для сигнатуры: слова и слоты с адреса start
        /// </summary>
        private static MemoryEntity<SomeStruct> Sized(MemoryEntity<SomeStruct> entity, ushort start, int size)
        {
            entity.Value.Values = new ushort[size];
            entity.Values = entity.Value.Values;
            entity.Slots = QueriesForm.SetSlots(entity.Values, start);
            return entity;
        }

        private void AddPage(string caption, MemoryEntity<SomeStruct> entity)
        {
            TextBox text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericMonospace, 9) };
            TabPage page = new TabPage(caption) { Tag = entity };
            page.Controls.Add(text);
            this._tabs.TabPages.Add(page);
            FormBinding.Bind(this, entity, this._status, () => text.Text = Dump(entity.Slots[0].Start, entity.Value.Values));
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

        public Type FormDevice => typeof(KlDevice);

        public bool Multishow => false;

        public Type ClassType => typeof(KlLogicProgramm);

        public bool ForceShow => false;

        public Image NodeImage => Framework.Properties.Resources.programming.ToBitmap();

        public string NodeName => "Логическая программа";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

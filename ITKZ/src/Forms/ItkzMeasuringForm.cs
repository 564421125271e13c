using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ITKZ.Structures;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;

namespace ITKZ
{
    /// <summary>
    /// Измерения ИТКЗ (10 слов с 0x005, читаются раз в секунду), команда измерения и квитирование
    /// записью слова 0x001
    /// </summary>
    public class ItkzMeasuringForm : Form, IFormView
    {
        private readonly Itkz _device;
        private readonly Label _values = new Label { Dock = DockStyle.Fill, Padding = new Padding(6) };
        private readonly NumericUpDown _commandWord = new NumericUpDown { Maximum = ushort.MaxValue, Hexadecimal = true, Width = 70 };
        private readonly Button _measuringButton = new Button { Text = "Команда измерения", AutoSize = true };
        private readonly Button _kvitButton = new Button { Text = "Квитирование", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public ItkzMeasuringForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(520, 300);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[]
            {
                new Label { Text = "Слово команды (0x001):", AutoSize = true, Padding = new Padding(0, 6, 0, 0) },
                this._commandWord, this._measuringButton, this._kvitButton, this._status
            });
            this.Controls.Add(this._values);
            this.Controls.Add(buttons);
        }

        public ItkzMeasuringForm(Itkz device) : this()
        {
            this._device = device;
            MemoryEntityOperationComplite readOk = HandlerHelper.CreateReadArrayHandler(this, () => this._values.Text = Describe(device.Measuring.Value));
            MemoryEntityOperationComplite readFail = HandlerHelper.CreateReadArrayHandler(this, () => this._values.Text = "Ошибка чтения измерений");
            MemoryEntityOperationComplite writeOk = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Команда записана");
            MemoryEntityOperationComplite writeFail = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Ошибка записи команды");
            device.Measuring.AllReadOk += readOk;
            device.Measuring.AllReadFail += readFail;
            device.MeasuringCommand.AllWriteOk += writeOk;
            device.MeasuringCommand.AllWriteFail += writeFail;
            device.Kvitirovanie.AllWriteOk += writeOk;
            device.Kvitirovanie.AllWriteFail += writeFail;
            this._measuringButton.Click += (sender, e) =>
            {
                device.MeasuringCommand.Value.Word = (ushort)this._commandWord.Value;
                device.MeasuringCommand.SaveStruct();
            };
            this._kvitButton.Click += (sender, e) =>
            {
                device.Kvitirovanie.Value.Word = (ushort)this._commandWord.Value;
                device.Kvitirovanie.SaveStruct();
            };
            this.Load += (sender, e) => device.Measuring.LoadStructCycle(TimeSpan.FromSeconds(1));
            this.FormClosed += (sender, e) =>
            {
                device.Measuring.RemoveStructQueries();
                device.Measuring.AllReadOk -= readOk;
                device.Measuring.AllReadFail -= readFail;
                device.MeasuringCommand.AllWriteOk -= writeOk;
                device.MeasuringCommand.AllWriteFail -= writeFail;
                device.Kvitirovanie.AllWriteOk -= writeOk;
                device.Kvitirovanie.AllWriteFail -= writeFail;
            };
        }

        /// <summary>
        /// Текст измерений: токи, значения последнего превышения, максимальные, биты состояния
        /// </summary>
        internal static string Describe(ItkzMeasuringStruct m)
        {
            return $"Ток фазы A: {m.IaValue}   B: {m.IbValue}   C: {m.IcValue}{Environment.NewLine}" +
                   $"Последнее превышение A: {m.IaLastexcessValue}   B: {m.IbLastexcessValue}   C: {m.IcLastexcessValue}{Environment.NewLine}" +
                   $"Максимум A: {m.IaMaxValue}   B: {m.IbMaxValue}   C: {m.IcMaxValue}{Environment.NewLine}" +
                   $"Реле фаз C, B, A (биты 0-2): {(m.StatusSI[0] ? 1 : 0)} {(m.StatusSI[1] ? 1 : 0)} {(m.StatusSI[2] ? 1 : 0)}{Environment.NewLine}" +
                   $"Реле неисправности исправно: {(m.StatusSI[3] ? "да" : "нет")}{Environment.NewLine}" +
                   $"Биты 8-15: {Bits(m.StatusIO)}";
        }

        private static string Bits(BitArray bits)
        {
            string result = "";
            foreach (bool bit in bits)
            {
                result += bit ? "1" : "0";
            }
            return result;
        }

        #region IFormView Members

        public Type FormDevice => typeof(Itkz);

        public bool Multishow => false;

        public Type ClassType => typeof(ItkzMeasuringForm);

        public bool ForceShow => false;

        public Image NodeImage => ITKZ.Properties.Resources.measuring.ToBitmap();

        public string NodeName => "Измерения";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;

namespace SYREDOR.CS.Forms
{
    /// <summary>
    /// Диагностика ТЦС100 (входы, выходы, КИС), дата/время и квитирующие команды
    /// </summary>
    public class CS_DiagnosticForm : Form, IFormView
    {
        private readonly CS _device;
        private readonly Label _diagnostic = new Label { AutoSize = true, Font = new Font(FontFamily.GenericMonospace, 9) };
        private readonly Label _time = new Label { AutoSize = true };
        private readonly DateTimePicker _newTime = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm:ss", Width = 160 };
        private readonly Button _writeTime = new Button { Text = "Записать время", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true };
        private readonly FlowLayoutPanel _commands = new FlowLayoutPanel { AutoSize = true };

        public CS_DiagnosticForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(520, 420);
            FlowLayoutPanel timePanel = new FlowLayoutPanel { AutoSize = true };
            timePanel.Controls.AddRange(new Control[] { this._newTime, this._writeTime });
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(6) };
            panel.Controls.AddRange(new Control[]
            {
                this._diagnostic, new Label { Text = "Дата и время:", AutoSize = true }, this._time, timePanel,
                new Label { Text = "Команды:", AutoSize = true }, this._commands, this._status
            });
            this.Controls.Add(panel);
        }

        public CS_DiagnosticForm(CS device) : this()
        {
            this._device = device;
            this._commands.Controls.AddRange(new Control[]
            {
                this.CommandButton("Старт", CS.LogicCommand.START),
                this.CommandButton("Стоп", CS.LogicCommand.STOP),
                this.CommandButton("Квитирование", CS.LogicCommand.CVIT),
                this.CommandButton("Конец", CS.LogicCommand.END)
            });
            this._writeTime.Click += this.WriteTimeClick;
            this.Load += (sender, e) =>
            {
                this._device.DiagnosticLoadOk += this.OnDiagnosticLoadOk;
                this._device.DiagnosticLoadFail += this.OnDiagnosticLoadFail;
                this._device.TimeLoadOk += this.OnTimeLoadOk;
                this._device.CvitCommandSaveOk += this.OnCommandOk;
                this._device.CvitCommandSaveFail += this.OnCommandFail;
                this._device.LoadDiagnosticCycle();
                this._device.LoadTimeCycle();
            };
            this.FormClosed += (sender, e) =>
            {
                this._device.RemoveDiagnostic();
                this._device.StopReadingTime();
                this._device.DiagnosticLoadOk -= this.OnDiagnosticLoadOk;
                this._device.DiagnosticLoadFail -= this.OnDiagnosticLoadFail;
                this._device.TimeLoadOk -= this.OnTimeLoadOk;
                this._device.CvitCommandSaveOk -= this.OnCommandOk;
                this._device.CvitCommandSaveFail -= this.OnCommandFail;
            };
        }

        private Button CommandButton(string text, CS.LogicCommand command)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => this._device.SendCvitCommand(command);
            return button;
        }

        private void OnUi(Action action)
        {
            HandlerHelper.CreateActionHandler(this, action)();
        }

        private void OnDiagnosticLoadOk(object sender)
        {
            this.OnUi(() =>
            {
                string text = "";
                for (int i = 0; i < CS.DISKRETINPUTS_CNT; i++)
                {
                    text += $"Дискретные входы {i * 10 + 1}-{i * 10 + 10}: {Bits(this._device.GetDiskretInputs(i))}{Environment.NewLine}";
                }
                text += $"Выходы 1-8: {Bits(this._device.GetDiskretOutputs())}{Environment.NewLine}";
                text += "КИС: " + string.Join(" ", this._device.GetKISInputs().Select(b => b.ToString()));
                this._diagnostic.Text = text;
            });
        }

        private void OnDiagnosticLoadFail(object sender)
        {
            this.OnUi(() => this._diagnostic.Text = "Нет связи с устройством");
        }

        private void OnTimeLoadOk(object sender)
        {
            this.OnUi(() => this._time.Text =
                $"{this._device.TIME_DATE:00}.{this._device.TIME_MONTH:00}.{this._device.TIME_YEAR:00} " +
                $"{this._device.TIME_HOUR:00}:{this._device.TIME_MINUTES:00}:{this._device.TIME_SECONDS:00}.{this._device.TIME_MSECONDS:000}");
        }

        private void OnCommandOk(object sender)
        {
            this.OnUi(() => this._status.Text = "Команда записана");
        }

        private void OnCommandFail(object sender)
        {
            this.OnUi(() => this._status.Text = "Ошибка записи команды");
        }

        private void WriteTimeClick(object sender, EventArgs e)
        {
            DateTime time = this._newTime.Value;
            this._device.TIME_YEAR = (ushort)(time.Year % 100);
            this._device.TIME_MONTH = (ushort)time.Month;
            this._device.TIME_DATE = (ushort)time.Day;
            this._device.TIME_HOUR = (ushort)time.Hour;
            this._device.TIME_MINUTES = (ushort)time.Minute;
            this._device.TIME_SECONDS = (ushort)time.Second;
            this._device.TIME_MSECONDS = 0;
            this._device.WriteTime();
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

        public Type FormDevice => typeof(CS);

        public bool Multishow => false;

        public Type ClassType => typeof(CS_DiagnosticForm);

        public bool ForceShow => false;

        public Image NodeImage => SYREDOR.Framework.Properties.Resources.measuring.ToBitmap();

        public string NodeName => "Диагностика";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Interfaces;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Уставки МПЗ-02pro: сетка свойств устройства, выходная логика по каналам, группа уставок и
    /// файл уставок
    /// </summary>
    public class ConfigurationForm : Form, IFormView
    {
        /// <summary>
        /// Столько бит требует MPZ02.SetOutputLogicSignals; в устройство уходят первые 80
        /// </summary>
        private const int OUTPUT_LOGIC_BITS = 104;

        /// <summary>
        /// Категории уставок; прочие свойства устройства (журналы, связь, виды для XML) в сетку не идут
        /// </summary>
        private static readonly string[] Categories =
        {
            "Параметры тока и напряжений", "Входные сигналы", "Выходные сигналы", "Автоматика", "Внешние защиты", "Токовые защиты"
        };

        private readonly MPZ02 _device;
        private PropertyGrid _grid;
        private ComboBox _channel;
        private CheckedListBox _outputLogic;
        private Label _status;
        private bool _fillingOutputLogic;
        private readonly List<Action> _detach = new List<Action>();

        public ConfigurationForm()
        {
            this.InitializeComponent();
        }

        public ConfigurationForm(MPZ02 device) : this()
        {
            this._device = device;
            // Только уставки: без измерений (их показывает MeasuringForm) и без собственных свойств устройства
            this._grid.SelectedObject = new CategoryView(device, category => Array.IndexOf(Categories, category) >= 0);
            this.FillOutputLogic();

            this.Watch(h => device.InputSignalsLoadOK += h, h => device.InputSignalsLoadOK -= h, "Входные сигналы прочитаны", true);
            this.Watch(h => device.InputSignalsLoadFail += h, h => device.InputSignalsLoadFail -= h, "Входные сигналы не прочитаны", false);
            this.Watch(h => device.OutputSignalsLoadOK += h, h => device.OutputSignalsLoadOK -= h, "Выходные сигналы прочитаны", true);
            this.Watch(h => device.OutputSignalsLoadFail += h, h => device.OutputSignalsLoadFail -= h, "Выходные сигналы не прочитаны", false);
            this.Watch(h => device.AutomaticsPageLoadOK += h, h => device.AutomaticsPageLoadOK -= h, "Автоматика прочитана", true);
            this.Watch(h => device.AutomaticsPageLoadFail += h, h => device.AutomaticsPageLoadFail -= h, "Автоматика не прочитана", false);
            this.Watch(h => device.ExternalDefensesLoadOK += h, h => device.ExternalDefensesLoadOK -= h, "Внешние защиты прочитаны", true);
            this.Watch(h => device.ExternalDefensesLoadFail += h, h => device.ExternalDefensesLoadFail -= h, "Внешние защиты не прочитаны", false);
            this.Watch(h => device.TokDefensesLoadOK += h, h => device.TokDefensesLoadOK -= h, "Токовые защиты прочитаны", true);
            this.Watch(h => device.TokDefensesLoadFail += h, h => device.TokDefensesLoadFail -= h, "Токовые защиты не прочитаны", false);
            this.Watch(h => device.InputSignalsSaveOK += h, h => device.InputSignalsSaveOK -= h, "Входные сигналы записаны", false);
            this.Watch(h => device.InputSignalsSaveFail += h, h => device.InputSignalsSaveFail -= h, "Входные сигналы не записаны", false);
            this.Watch(h => device.OutputSignalsSaveOK += h, h => device.OutputSignalsSaveOK -= h, "Выходные сигналы записаны", false);
            this.Watch(h => device.OutputSignalsSaveFail += h, h => device.OutputSignalsSaveFail -= h, "Выходные сигналы не записаны", false);
            this.Watch(h => device.AutomaticsPageSaveOK += h, h => device.AutomaticsPageSaveOK -= h, "Автоматика записана", false);
            this.Watch(h => device.AutomaticsPageSaveFail += h, h => device.AutomaticsPageSaveFail -= h, "Автоматика не записана", false);
            this.Watch(h => device.ExternalDefensesSaveOK += h, h => device.ExternalDefensesSaveOK -= h, "Внешние защиты записаны", false);
            this.Watch(h => device.ExternalDefensesSaveFail += h, h => device.ExternalDefensesSaveFail -= h, "Внешние защиты не записаны", false);
            this.Watch(h => device.TokDefensesSaveOK += h, h => device.TokDefensesSaveOK -= h, "Токовые защиты записаны", false);
            this.Watch(h => device.TokDefensesSaveFail += h, h => device.TokDefensesSaveFail -= h, "Токовые защиты не записаны", false);
            this.FormClosed += (s, e) => this._detach.ForEach(detach => detach());
        }

        /// <summary>
        /// Подписывается на событие устройства до закрытия формы: сообщение в строке состояния и,
        /// после чтения, обновление сетки и выходной логики (в потоке формы)
        /// </summary>
        private void Watch(Action<Handler> add, Action<Handler> remove, string message, bool refresh)
        {
            Handler handler = sender => this.BeginInvoke(new Action(() =>
            {
                this._status.Text = message;
                if (refresh)
                {
                    this._grid.Refresh();
                    this.FillOutputLogic();
                }
            }));
            add(handler);
            this._detach.Add(() => remove(handler));
        }

        private void InitializeComponent()
        {
            this._grid = new PropertyGrid { Dock = DockStyle.Fill };
            this._status = new Label { Dock = DockStyle.Bottom, Height = 20 };

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.Add(this.CreateButton("Прочитать", this.OnRead));
            buttons.Controls.Add(this.CreateButton("Записать", this.OnWrite));
            buttons.Controls.Add(this.CreateButton("Основная группа", (s, e) => this._device.SelectConstraintGroup(true)));
            buttons.Controls.Add(this.CreateButton("Резервная группа", (s, e) => this._device.SelectConstraintGroup(false)));
            buttons.Controls.Add(this.CreateButton("Подтвердить уставки", (s, e) => this._device.ConfirmConstraint()));
            buttons.Controls.Add(this.CreateButton("Сохранить в файл", this.OnSaveFile));
            buttons.Controls.Add(this.CreateButton("Загрузить из файла", this.OnLoadFile));

            this._channel = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            for (int i = 1; i <= 8; i++)
            {
                this._channel.Items.Add("ВЛС " + i);
            }
            this._channel.SelectedIndex = 0;
            this._channel.SelectedIndexChanged += (s, e) => this.FillOutputLogic();
            this._outputLogic = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            this._outputLogic.Items.AddRange(Strings.Output.ToArray());
            this._outputLogic.ItemCheck += this.OnOutputLogicCheck;

            TabPage settings = new TabPage("Уставки");
            settings.Controls.Add(this._grid);
            TabPage outputLogic = new TabPage("Выходная логика");
            outputLogic.Controls.Add(this._outputLogic);
            outputLogic.Controls.Add(this._channel);
            TabControl pages = new TabControl { Dock = DockStyle.Fill };
            pages.TabPages.Add(settings);
            pages.TabPages.Add(outputLogic);

            this.Controls.Add(pages);
            this.Controls.Add(buttons);
            this.Controls.Add(this._status);
            this.ClientSize = new Size(700, 480);
        }

        private Button CreateButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        private void OnRead(object sender, EventArgs e)
        {
            this._device.LoadInputSignals();
            this._device.LoadOutputSignals();
            this._device.LoadAutomaticsPage();
            this._device.LoadExternalDefenses();
            this._device.LoadTokDefenses();
        }

        private void OnWrite(object sender, EventArgs e)
        {
            this._device.SaveInputSignals();
            this._device.SaveOutputSignals();
            this._device.SaveAutomaticsPage();
            this._device.SaveExternalDefenses();
            this._device.SaveTokDefenses();
        }

        private void FillOutputLogic()
        {
            if (this._device == null)
            {
                return;
            }
            BitArray bits = this._device.GetOutputLogicSignals(this._channel.SelectedIndex);
            this._fillingOutputLogic = true;
            for (int i = 0; i < bits.Count; i++)
            {
                this._outputLogic.SetItemChecked(i, bits[i]);
            }
            this._fillingOutputLogic = false;
        }

        private void OnOutputLogicCheck(object sender, ItemCheckEventArgs e)
        {
            if (this._fillingOutputLogic || this._device == null)
            {
                return;
            }
            BitArray bits = new BitArray(OUTPUT_LOGIC_BITS);
            for (int i = 0; i < this._outputLogic.Items.Count; i++)
            {
                bits[i] = i == e.Index ? e.NewValue == CheckState.Checked : this._outputLogic.GetItemChecked(i);
            }
            this._device.SetOutputLogicSignals(this._channel.SelectedIndex, bits);
        }

        private void OnSaveFile(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Уставки МПЗ-02pro (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this._device.SerializeBin(dialog.FileName);
                    this._status.Text = "Уставки сохранены в файл";
                }
            }
        }

        private void OnLoadFile(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Уставки МПЗ-02pro (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // Сначала в отдельный экземпляр: повреждённый файл не меняет уставок устройства
                    new MPZ02().Deserialize(dialog.FileName);
                    this._device.Deserialize(dialog.FileName);
                    this._status.Text = "Уставки загружены из файла";
                }
                catch (Exception error) when (error is FileLoadException || error is ArgumentOutOfRangeException || error is FormatException)
                {
                    // Секция не той длины (проверка SetBuffer) или не base64 — тоже повреждённый файл
                    MessageBox.Show("Файл уставок МПЗ-02pro поврежден", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                this._grid.Refresh();
                this.FillOutputLogic();
            }
        }

        #region [IFormView]
        public Type FormDevice
        {
            get { return typeof(MPZ02); }
        }

        public bool Multishow
        {
            get { return false; }
        }

        public Type ClassType
        {
            get { return typeof(ConfigurationForm); }
        }

        public bool ForceShow
        {
            get { return false; }
        }

        public Image NodeImage
        {
            get { return Framework.Properties.Resources.config.ToBitmap(); }
        }

        public string NodeName
        {
            get { return "Конфигурация"; }
        }

        public INodeView[] ChildNodes
        {
            get { return new INodeView[0]; }
        }

        public bool Deletable
        {
            get { return false; }
        }
        #endregion [IFormView]
    }
}

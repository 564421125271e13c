using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;
using SYREDOR.MR5.v70.Configuration.Structures.MeasuringTransformer;
using SYREDOR.MR5.v70.Measuring.Structures;

namespace SYREDOR.MR5.v70.Measuring
{
    /// <summary>
    /// Измерения МПЗ-03: после чтения коэффициентов трансформаторов аналоговая и дискретная базы
    /// данных читаются циклически; аналоговые величины усредняются по последним чтениям и
    /// пересчитываются по коэффициентам.
    /// </summary>
    public class MeasuringForm : Form, IFormView
    {
        /// <summary>
        /// Число последних чтений аналоговой базы, по которым усредняются величины (одна секунда)
        /// </summary>
        private const int AVERAGE_COUNT = 10;
        private static readonly TimeSpan CycleSpan = TimeSpan.FromMilliseconds(100);

        private readonly MPZ03 _device;
        private readonly List<AnalogDataBaseStructV70> _analogList = new List<AnalogDataBaseStructV70>();
        private Label _analog;
        private Label _discret;
        private Label _status;
        /// <summary>
        /// Коэффициенты запрошены этой формой: их чтение, запрошенное другой формой, циклическое чтение не запускает
        /// </summary>
        private bool _measureAsked;

        public MeasuringForm()
        {
            this.InitializeComponent();
        }

        public MeasuringForm(MPZ03 device) : this()
        {
            this._device = device;
            MemoryEntityOperationComplite measureRead = HandlerHelper.CreateReadArrayHandler(this, () => this.OnMeasureAnswer(this.StartCycle));
            MemoryEntityOperationComplite measureFail = HandlerHelper.CreateReadArrayHandler(this, () => this.OnMeasureAnswer(() => this._status.Text = "Коэффициенты трансформаторов не прочитаны"));
            MemoryEntityOperationComplite analogRead = HandlerHelper.CreateReadArrayHandler(this, this.OnAnalogRead);
            MemoryEntityOperationComplite discretRead = HandlerHelper.CreateReadArrayHandler(this,
                () => this._discret.Text = DescribeDiscret(this._device.DiscretDataBase.Value));
            MemoryEntityOperationComplite readFail = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Ошибка чтения измерений");
            device.MeasureTrans.AllReadOk += measureRead;
            device.MeasureTrans.AllReadFail += measureFail;
            device.AnalogDataBase.AllReadOk += analogRead;
            device.AnalogDataBase.AllReadFail += readFail;
            device.DiscretDataBase.AllReadOk += discretRead;
            device.DiscretDataBase.AllReadFail += readFail;
            this.Load += (s, e) =>
            {
                this._measureAsked = true;
                device.MeasureTrans.LoadStruct();
            };
            this.FormClosed += (s, e) =>
            {
                device.AnalogDataBase.RemoveStructQueries();
                device.DiscretDataBase.RemoveStructQueries();
                device.MeasureTrans.AllReadOk -= measureRead;
                device.MeasureTrans.AllReadFail -= measureFail;
                device.AnalogDataBase.AllReadOk -= analogRead;
                device.AnalogDataBase.AllReadFail -= readFail;
                device.DiscretDataBase.AllReadOk -= discretRead;
                device.DiscretDataBase.AllReadFail -= readFail;
            };
        }

        private void InitializeComponent()
        {
            this._analog = new Label { Dock = DockStyle.Left, Width = 200, Padding = new Padding(6), Text = "-" };
            this._discret = new Label { Dock = DockStyle.Fill, Padding = new Padding(6), Text = "-" };
            this._status = new Label { Dock = DockStyle.Bottom, Height = 20, Text = "Чтение коэффициентов трансформаторов..." };

            this.Controls.Add(this._discret);
            this.Controls.Add(this._analog);
            this.Controls.Add(this._status);
            this.ClientSize = new Size(700, 400);
        }

        private void OnMeasureAnswer(Action action)
        {
            if (this._measureAsked)
            {
                this._measureAsked = false;
                action();
            }
        }

        private void StartCycle()
        {
            MeasureTransStructV70 measure = this._device.MeasureTrans.Value;
            this._status.Text = string.Format("ТТ {0} А, ТТНП {1} А, ТН {2}, ТННП {3}", measure.Tt, measure.Ttnp, measure.Tn, measure.Tnnp);
            // Дискретная база первой: из неё берутся знаки аналоговых величин
            this._device.DiscretDataBase.LoadStructCycle(CycleSpan);
            this._device.AnalogDataBase.LoadStructCycle(CycleSpan);
        }

        private void OnAnalogRead()
        {
            // Значение перечитывается на месте, поэтому в списке хранятся копии
            this._analogList.Add(this._device.AnalogDataBase.Value.Clone<AnalogDataBaseStructV70>());
            if (this._analogList.Count > AVERAGE_COUNT)
            {
                this._analogList.RemoveAt(0);
            }
            this._analog.Text = DescribeAnalog(this._analogList, this._device.MeasureTrans.Value, this._device.DiscretDataBase.Value);
        }

        /// <summary>
        /// Аналоговые величины со знаками направления из дискретной базы
        /// </summary>
        private static string DescribeAnalog(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure, DiscretDataBaseStructV70 signs)
        {
            AnalogDataBaseStructV70 analog = list[list.Count - 1];
            string[] lines =
            {
                "Ia = " + signs.IaSign + analog.GetIa(list, measure),
                "Ib = " + signs.IbSign + analog.GetIb(list, measure),
                "Ic = " + signs.IcSign + analog.GetIc(list, measure),
                "In = " + signs.InSign + analog.GetIn(list, measure),
                "Ig = " + analog.GetIg(list, measure),
                "I0 = " + signs.I0Sign + analog.GetI0(list, measure),
                "I1 = " + signs.I1Sign + analog.GetI1(list, measure),
                "I2 = " + signs.I2Sign + analog.GetI2(list, measure),
                "Ua = " + analog.GetUa(list, measure),
                "Ub = " + analog.GetUb(list, measure),
                "Uc = " + analog.GetUc(list, measure),
                "Uab = " + analog.GetUab(list, measure),
                "Ubc = " + analog.GetUbc(list, measure),
                "Uca = " + analog.GetUca(list, measure),
                "Un = " + analog.GetUn(list, measure),
                "U0 = " + analog.GetU0(list, measure),
                "U1 = " + analog.GetU1(list, measure),
                "U2 = " + analog.GetU2(list, measure),
                "F = " + analog.GetF(list),
                "cos φ = " + analog.GetCosF(list),
                "P = " + signs.SignP + analog.GetP(list, measure),
                "Q = " + signs.SignQ + analog.GetQ(list, measure)
            };
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Дискретные сигналы строками битов, первый бит слева
        /// </summary>
        private static string DescribeDiscret(DiscretDataBaseStructV70 discret)
        {
            string[] lines =
            {
                "Сигналы управления: " + Bits(discret.ManageSignals),
                "Дополнительные сигналы: " + Bits(discret.AdditionalSignals),
                "Индикаторы: " + Bits(discret.Indicators),
                "Входные сигналы: " + Bits(discret.InputSignals),
                "Выходные сигналы: " + Bits(discret.OutputSignals),
                "Реле: " + Bits(discret.Rele),
                "Сигналы измерительных органов: " + Bits(discret.LimitSignals),
                "ССЛ: " + Bits(discret.Ssl),
                "Автоматика: " + Bits(discret.Automation),
                "Неисправности: " + Bits(discret.FaultSignals),
                "Состояние неисправности: " + Bits(discret.FaultState)
            };
            return string.Join(Environment.NewLine, lines);
        }

        private static string Bits(BitArray bits)
        {
            return string.Concat(bits.Cast<bool>().Select(bit => bit ? '1' : '0'));
        }

        #region [IFormView]
        public Type FormDevice
        {
            get { return typeof(MPZ03); }
        }

        public bool Multishow
        {
            get { return false; }
        }

        public Type ClassType
        {
            get { return typeof(MeasuringForm); }
        }

        public bool ForceShow
        {
            get { return false; }
        }

        public Image NodeImage
        {
            get { return Framework.Properties.Resources.measuring.ToBitmap(); }
        }

        public string NodeName
        {
            get { return "Измерения"; }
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

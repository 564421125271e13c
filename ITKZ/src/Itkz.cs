/*
 * Models an ITKZ device reached over Modbus. It creates memory entities for the device registers,
 * reads a version word and turns it into a three-part version string, then reports to the
 * framework whether loading succeeded or failed. The Modbus constructor assigns MB, which hooks
 * CompleteExchange, before it creates the entities. LoadVersion starts the version read;
 * OnVersionReadOk then fills Version1–3, DeviceVersion and DeviceType, and a failed read is
 * reported to TreeManager. The IDeviceView members supply the tree node's name and icon, an empty
 * child list and the three forms opened for the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using SYREDOR.Devices;
using SYREDOR.Devices.Structures;
using SYREDOR.Framework;
using SYREDOR.Framework.BusinessLogic;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using ITKZ.Calibrate;
using ITKZ.Structures;
using SYREDOR.Devices.MemoryEntityClasses;

namespace ITKZ
{
    public class Itkz : Device, IDeviceView, INodeView, IDeviceVersion
    {
        #region [Constructor]
        /// <summary>
        /// This constructor sets no MB and creates no memory entities, so Version and the other
        /// entity properties stay null until the Modbus constructor is used instead.
        /// </summary>
        public Itkz()
        {
            HaveVersion = true;
        }

        public Itkz(Modbus mb)
        {
            HaveVersion = true;
            this.MB = mb;
            InitMemoryEntity();
        }

        private void InitMemoryEntity()
        {
            //покдлючение
            this.Version = new MemoryEntity<OneWordStruct>("version", this, 0x03F, 64);
            // The success and failure handlers are attached here, so LoadVersion only has to start
            // the read and the outcome arrives through these callbacks.
            this.Version.AllReadOk += HandlerHelper.CreateReadArrayHandler(OnVersionReadOk);
            this.Version.AllReadFail += HandlerHelper.CreateReadArrayHandler(() => { TreeManager.OnDeviceVersionLoadFail(this); });
            // Each numbered pair shares one address (0x000 for configuration, 0x002 for settings)
            // but reads it into a different structure, so whichever entity is used decides the
            // layout applied to the same registers.
            this.NumAndDeviceSpeed1 = new MemoryEntity<NumAndSpeedDevice1>("Конфигурация усройства", this, 0x000, 64);
            this.Ustavki1 = new MemoryEntity<Config1>("ИТКЗ уставки", this, 0x002, 64);
            this.NumAndDeviceSpeed2 = new MemoryEntity<NumAndSpeedDevice2>("Конфигурация усройства", this, 0x000, 64);
            this.Ustavki2 = new MemoryEntity<Config2>("ИТКЗ уставки", this, 0x002, 64);
            // The calibration and measuring entities both map the measurement structure at 0x005
            // but are kept as separate objects with their own names.
            this.MeasuringStructCalibrate = new MemoryEntity<ItkzMeasuringStruct>("Измерения (калибровка)", this, 0x005, 64);
            // Accept, MeasuringCommand and Kvitirovanie are three separate one-word entities, all
            // at address 0x001.
            this.Accept = new MemoryEntity<OneWordStruct>("Подтверждение изменения конфигурации устройства", this, 0x001, 64);
            this.Measuring = new MemoryEntity<ItkzMeasuringStruct>("ИТКЗ измерения", this, 0x005, 64);
            this.MeasuringCommand = new MemoryEntity<OneWordStruct>("Команда измерения", this, 0x001, 64);
            this.Kvitirovanie = new MemoryEntity<OneWordStruct>("Квитирование", this, 0x001, 64);
        }

        #endregion [Constructor]
        #region [mem]

        /// <summary>
        /// МЭ версии
        /// </summary>
        public MemoryEntity<OneWordStruct> Version { get; private set; }
        /// <summary>
        /// МЭ Уставки
        /// </summary>
        public MemoryEntity<Config1> Ustavki1 { get; private set; }
        public MemoryEntity<Config2> Ustavki2 { get; private set; }

        /// <summary>
        /// МЭ конфигурации
        /// </summary>
        public MemoryEntity<NumAndSpeedDevice1> NumAndDeviceSpeed1 { get; private set; }
        public MemoryEntity<NumAndSpeedDevice2> NumAndDeviceSpeed2 { get; private set; }
        /// <summary>
        /// МЭ присвоения
        /// </summary>
        public MemoryEntity<OneWordStruct> Accept { get; private set; }
        /// <summary>
        /// МЭ измерений
        /// </summary>
        public MemoryEntity<ItkzMeasuringStruct> Measuring { get; private set; }
        /// <summary>
        /// МЭ вкл
        /// </summary>
        public MemoryEntity<OneWordStruct> MeasuringCommand { get; private set; }
        public MemoryEntity<OneWordStruct> Kvitirovanie { get; private set; }
        public MemoryEntity<ItkzMeasuringStruct> MeasuringStructCalibrate { get; private set; }
        #endregion [mem]
        #region [IDeviceView]
        [XmlIgnore]
        [Browsable(false)]
        public Type ClassType
        {
            get { return typeof(Itkz); }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool ForceShow
        {
            get { return false; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public Image NodeImage
        {
            get { return SYREDOR.Framework.Properties.Resources.itkz; }
        }
        [Browsable(false)]
        public string NodeName
        {
            get { return "ИТКЗ исполнение 1"; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public INodeView[] ChildNodes
        {
            get { return new INodeView[] { }; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool Deletable
        {
            get { return true; }
        }
        public Type[] Forms
        {
            get
            {
                // The array holds the three form types offered for this device: configuration,
                // calibration and measuring.
                return new[]
                {
                    typeof (ItkzConfigurationForm),
                    typeof (CalibrateForm),
                    typeof (ItkzMeasuringForm),
                };
            }
        }
        #endregion [IDeviceView]
       #region [Версия]
        private void OnVersionReadOk()
        {
            // The version word is shown in hex and each hex digit becomes one decimal part, so
            // 0x460 gives "460" and then 4.6.0; a letter digit A–F gives 10–15, and a word below
            // 0x100 is padded with leading zeros to three digits.
            string version = Version.Value.Word.ToString("X");
            var versionParse = version.PadLeft(3, '0').Select(x => Convert.ToInt32(x.ToString(), 16)).ToArray();
            // A zero word gives "0" and is not split into digits; the device is treated as the
            // first entry of Versions, which is "1.0.0".
            if (version == "0")
            {
                Version1 = 1;
                Version2 = 0;
                Version3 = 0;
                DeviceVersion = Versions[0];
            }
            else
            {
                // Any digits after the third are ignored.
                Version1 = versionParse[0];
                Version2 = versionParse[1];
                Version3 = versionParse[2];
                // For example, 0x460 gives 4, 6 and 0, which become "4.6.0".
                DeviceVersion = $"{Version1}.{Version2}.{Version3}";
            }
            DeviceType = "ITKZ";
            // LoadVersionOk runs only after DeviceVersion and DeviceType are set, so anything it
            // triggers sees the new values.
            this.LoadVersionOk();
        }

        public int Version1 { get; private set; }
        public int Version2 { get; private set; }
        public int Version3 { get; private set; }
        public int VersionInIntType //версия в формате 100 = 1.0.0 ; 460 = 4.6.0
        {
            get {
                // Keeps only digit characters, so "4.6.0" becomes 460. A part above 9 makes the
                // result longer, for example "4.10.0" becomes 4100. DeviceVersion must already be
                // set; a null string throws here.
                string versionConverted = new string(DeviceVersion.Where(Char.IsDigit).ToArray());
                return int.Parse(versionConverted);
            }
        }
        /// <summary>
        /// deviceObj is not used; this only starts the read of the version entity.
        /// </summary>
        public override void LoadVersion(object deviceObj)
        {
            //покдлючение
            this.Version.LoadStruct();
        }
        /// <summary>
        /// Builds a new list on every get. Index 0 is the fallback used when the version word is
        /// zero, so its position matters.
        /// </summary>
        public System.Collections.Generic.List<string> Versions
        {
            get
            {
                return new System.Collections.Generic.List<string>()
                {
                   "1.0.0", "4.6.0",
                    
                };
            }
        }
        #endregion [Версия]
        #region [Modbus]
        [XmlIgnore]
        public override Modbus MB
        {
            get
            {
                return this.mb;
            }

            set
            {
                this.mb = value;
                // A null value is stored with no handler attached. Each non-null assignment adds a
                // subscription, and the setter never removes one from an earlier value.
                if (this.mb != null)
                {
                    this.mb.CompleteExchange += new CompleteExchangeHandler(this.mb_CompleteExchange);
                }
            }
        }
        #endregion [Modbus]
    }
}

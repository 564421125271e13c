using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using SYREDOR.MR5.v55.SystemJournal.Structures;
using SYREDOR.MR5.v70.Configuration.Structures.MeasuringTransformer;
using SYREDOR.MR5.v70.Measuring.Structures;
using SYREDOR.MR5.v70.Oscilloscope.Structures;

namespace SYREDOR.MR5
{
    /// <summary>
    /// МПЗ-03 (МР5). The oscillogram journal record is chosen by writing its number at 0x0800 and
    /// read from 0x0800 (20 words); an oscillogram page is chosen by writing its number at 0x0900
    /// and read from 0x0900 (1024 words). The measuring transformers are read from 0x1000 (4 words),
    /// the discrete data from 0x1800 (28 words), the analog data from 0x1900 (22 words) and the
    /// system journal from 0x2000 (128 records of 8 words, one every 16 words).
    /// </summary>
    public class MPZ03 : Device, IDeviceView, INodeView
    {
        private const ushort OSC_JOURNAL_START = 0x0800;
        private const ushort OSC_PAGE_START = 0x0900;
        private const ushort MEASURE_TRANS_START = 0x1000;
        private const ushort DISCRET_DATA_START = 0x1800;
        private const ushort ANALOG_DATA_START = 0x1900;
        private const ushort SYSTEM_JOURNAL_START = 0x2000;

        #region [Constructors]
        public MPZ03()
        {
            this.HaveVersion = true;
        }

        /// <summary>
        /// Only this constructor creates the memory entities. The version is the base one, read
        /// from 0x0500.
        /// </summary>
        public MPZ03(Modbus mb)
        {
            this.HaveVersion = true;
            this.MB = mb;
            this.OscJournal70 = new MemoryEntity<OscJournalStructV70>("Журнал осциллографа", this, OSC_JOURNAL_START);
            this.RefreshOscJournalV70 = new MemoryEntity<OneWordStruct>("Номер записи журнала осциллографа", this, OSC_JOURNAL_START);
            this.SetStartPage70 = new MemoryEntity<SetOscStartPageStruct>("Номер страницы осциллографа", this, OSC_PAGE_START);
            this.OscPage70 = new MemoryEntity<OscPage>("Страница осциллографа", this, OSC_PAGE_START);
            this.MeasureTrans = new MemoryEntity<MeasureTransStructV70>("Измерительные трансформаторы", this, MEASURE_TRANS_START);
            this.DiscretDataBase = new MemoryEntity<DiscretDataBaseStructV70>("Дискретная база данных", this, DISCRET_DATA_START);
            this.AnalogDataBase = new MemoryEntity<AnalogDataBaseStructV70>("Аналоговая база данных", this, ANALOG_DATA_START);
            this.SystemJournal = new MemoryEntity<SystemJournalStructV55>("Журнал системы", this, SYSTEM_JOURNAL_START);
        }
        #endregion [Constructors]

        #region [Memory entities]
        public MemoryEntity<OscJournalStructV70> OscJournal70 { get; private set; }
        public MemoryEntity<OneWordStruct> RefreshOscJournalV70 { get; private set; }
        public MemoryEntity<SetOscStartPageStruct> SetStartPage70 { get; private set; }
        public MemoryEntity<OscPage> OscPage70 { get; private set; }
        public MemoryEntity<MeasureTransStructV70> MeasureTrans { get; private set; }
        public MemoryEntity<DiscretDataBaseStructV70> DiscretDataBase { get; private set; }
        public MemoryEntity<AnalogDataBaseStructV70> AnalogDataBase { get; private set; }
        public MemoryEntity<SystemJournalStructV55> SystemJournal { get; private set; }
        #endregion [Memory entities]

        #region [INodeView]
        [XmlIgnore]
        [Browsable(false)]
        public Type ClassType
        {
            get { return typeof(MPZ03); }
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
            get { return Framework.Properties.Resources.mr5; }
        }
        [Browsable(false)]
        public string NodeName
        {
            get { return "МПЗ-03"; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public INodeView[] ChildNodes
        {
            get { return new INodeView[0]; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool Deletable
        {
            get { return true; }
        }
        #endregion [INodeView]
    }
}

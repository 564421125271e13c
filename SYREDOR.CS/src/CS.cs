/*
 * Models the ТЦС100 device on a Modbus link. It maps fixed register ranges (slots) for version,
 * configuration, diagnostics, date/time, logic commands and the alarm journal, and queues named
 * reads and writes on the shared Modbus object. It turns each completed query back into events by
 * matching its name in mb_CompleteExchange. Init must run before loading the version or asking for
 * tabs, and setting MB hooks up the completion handler. The alarm journal is read in two steps:
 * LoadJournalInfo fetches the record count and current position, then ReadJournal splits the
 * journal area into 64-word reads that AlarmJournal reassembles into decoded AlarmJournalRecord
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using SYREDOR.CS.Structures;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Framework.BusinessLogic;
using SYREDOR.Devices.Structures;
using Unicon.Common.Connection;
using Unicon.Common.Connection.Queries;
using SYREDOR.CS.MBManagement.VersionForms;
using SYREDOR.CS.Forms;

namespace SYREDOR.CS
{
    public class CS : Device, IDeviceView, INodeView, IDeviceVersion
    {
        /// <summary>
        /// Display labels offered through Versions; SwitchVersion maps each one to a three-part
        /// version string, and any other string passes through unchanged.
        /// </summary>
        private const string OLD_VERSION = "До 6.8.04";
        private const string MID_VERSION = "с 6.8.04 до 8.1.00";
        private const string NEW_VERSION = "8.1.00 и выше";

        private AlarmJournal journal;
        /// <summary>
        /// Null until ReadJournal runs; AlarmJournal's constructor then replaces it through a ref
        /// parameter with slots sized to the reported record count.
        /// </summary>
        private Device.slot[] _alarmJounal;
        /// <summary>
        /// Word 0 holds the current-record position and word 1 the record count, as
        /// AlarmJournalInfo reads them; LoadJournalInfo must complete before ReadJournal uses this
        /// value.
        /// </summary>
        private Device.slot _alarmJounalSettings = new Device.slot(0x600, 0x604); //1536 - 1540
        /// <summary>
        /// The getters below read this block as follows: discrete input bits from the start, output
        /// bits from the low byte of word 4, and KIS bytes from word 8 on.
        /// </summary>
        private Device.slot _diagnostic = new Device.slot(0, 0xC); //диагностика идёт разрывом в нулевом слоте (4 регистра свободны)
        private Device.slot _datetime = new Device.slot(0x200, 0x210); //дата время начало 512(0x200) конец 528 (0x210) - предыдущие данные DateTime
       
        /// <summary>
        /// One word; SendCvitCommand writes the LogicCommand value into word 0.
        /// </summary>
        private Device.slot _commandSlot = new Device.slot(0xD, 0xE);
        
        private MemoryEntity<VersionStruct> _version;
        private MemoryEntity<ConfigurationStruct> _configuration;
        private MemoryEntity<ConfigurationStructNew> _configurationNew;
        private MemoryEntity<OneWordStruct> _command;

        #region Конструкторы
        /// <summary>
        /// Init is not called here, so the memory entities stay null until Init runs; MB must also
        /// be assigned before any query can be sent.
        /// </summary>
        public CS()
        {
            HaveVersion = true;
        }

        /// <summary>
        /// MB is assigned first so the completion handler is attached, and only then does Init
        /// build the memory entities.
        /// </summary>
        public CS(Modbus mb)
        {
            this.MB = mb;
            this.HaveVersion = true;
            this.Init();
        }

        #endregion

        #region Инициализация
        /// <summary>
        /// A completed version read calls VersionLoaded, and a failed one reports the device to
        /// TreeManager. The configuration entities for the old and new struct layouts share address
        /// 0x300 and the same length, and differ only in how they decode the data.
        /// </summary>
        public void Init()
        {
            this._version = new MemoryEntity<VersionStruct>("version", this, 0x0010, 64);
            this._version.AllReadOk += HandlerHelper.CreateReadArrayHandler(this.VersionLoaded);
            this._version.AllReadFail += HandlerHelper.CreateReadArrayHandler(() => { TreeManager.OnDeviceVersionLoadFail(this); });

            this._configuration = new MemoryEntity<ConfigurationStruct>("Конфигурация ТЦС100", this, 0x300, 64); //768(0x300) длина 64
            this._configurationNew = new MemoryEntity<ConfigurationStructNew>("КонфигурацияNew ТЦС100", this, 0x300, 64); //768(0x300) длина 64

            this._command = new MemoryEntity<OneWordStruct>("Логические комманды", this, 0x0D, 64); //13(0x0d) длина 64
        }

        #endregion

        #region INodeView Members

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
                // Subscribing here routes completed queries into mb_CompleteExchange, which picks
                // out this device's queries by name; a null value attaches nothing.
                if (this.mb != null)
                {
                    this.mb.CompleteExchange += this.mb_CompleteExchange;
                }
            }
        }

        public override string DeviceVersion
        {
            get
            {
                return base.DeviceVersion;
            }

            set
            {
                // Example: the label "с 6.8.04 до 8.1.00" becomes "7.0.01", which splits into 7, 0
                // and 1 and is written into the version struct. A string without exactly three
                // dot-separated parts is stored without touching the struct, and so is any value
                // set while _version is still null.
                string realVersion = this.SwitchVersion(value);
                string[] tmpVersion = realVersion.Split('.');
                if (this._version != null && tmpVersion.Length == 3)
                {
                    this._version.Value.SetVersion(Convert.ToUInt16(tmpVersion[0]), Convert.ToUInt16(tmpVersion[1]),
                        Convert.ToUInt16(tmpVersion[2]));
                }
                base.DeviceVersion = realVersion;
            }
        }

        public override void LoadVersion(object deviceObj)
        {
            this._version.LoadStruct();
        }

        private void VersionLoaded()
        {
            // VersionFull goes back through the DeviceVersion setter above, which writes it into
            // the struct again, before LoadVersionOk signals completion.
            this.DeviceVersion = this._version.Value.VersionFull;
            this.DeviceType = "ТЦС100";
            this.LoadVersionOk();
        }

        public MemoryEntity<VersionStruct> Version
        {
            get { return this._version; }
        }

        public MemoryEntity<ConfigurationStruct> Configuration
        {
            get { return this._configuration; }
        }

        public MemoryEntity<ConfigurationStructNew> ConfigurationNew
        {
            get { return _configurationNew; }
        }

        public MemoryEntity<OneWordStruct> Command
        {
            get { return this._command; }
        }

        #region Журнал аварий

        public event Handler AlarmJournalLoadOk;
        
        public event Handler AlarmJournalLoadFail;

        public event Handler AllAlarmJournalLoadOk;
         
        public event Handler AllAlarmJournalLoadFail;

        public event Handler AlarmJournalInfoLoadOk;

        public event Handler AlarmJournalInfoLoadFail;
         
        public AlarmJournal Journal
        {
            get { return this.journal; }
        }

        /// <summary>
        /// Начать чтение журнала
        /// </summary>
        public void ReadJournal()
        {
            // Builds the journal from the settings that LoadJournalInfo read. RecordsReady is
            // subscribed before any read is queued, so the reply that completes the journal can
            // raise AllAlarmJournalLoadOk.
            this.journal = new AlarmJournal(this._alarmJounalSettings.Value, ref this._alarmJounal);
            this.journal.RecordsReady += CS_RecordsReady;
            for (int i = 0; i < this._alarmJounal.Length; i++)
            {
                // Each query name ends with ':' and the slot index, so mb_CompleteExchange can
                // split it and copy the reply into the matching slot; for example, device 3, slot
                // 1 gives "LoadJournalSlot3:1".
                LoadSlot(DeviceNumber, _alarmJounal[i], $"LoadJournalSlot{DeviceNumber}:{i}", this);
            }
            // An empty journal queues no reads, so it is ready at once.
            if (this._alarmJounal.Length == 0) this.CS_RecordsReady(this);
        }

        /// <summary>
        /// Reached through AlarmJournal.RecordsReady once every slot's words have been added and
        /// the records are built, or directly for an empty journal.
        /// </summary>
        private void CS_RecordsReady(object sender)
        {
            if (this.AllAlarmJournalLoadOk != null)
            {
                this.AllAlarmJournalLoadOk.Invoke(this);
            }
        }
        /// <summary>
        /// Грузит сведения о журнале
        /// </summary>
        public void LoadJournalInfo()
        {
            // The reply is routed by name through mb_CompleteExchange into _alarmJounalSettings
            // and raises AlarmJournalInfoLoadOk or AlarmJournalInfoLoadFail.
            LoadSlot(DeviceNumber, this._alarmJounalSettings, $"LoadJournalInfo{DeviceNumber}", this);
        }
        #endregion
        
        #endregion Members
       
        #region Диагностика

        public event Handler DiagnosticLoadOk;
        public event Handler DiagnosticLoadFail;
        /// <summary>
        /// Начать цикл загрузки диагностики 
        /// </summary>
        public void LoadDiagnosticCycle()
        {
            // Polls the diagnostic slot every 100 ms. MakeDiagnosticQuick, MakeDiagnosticSlow,
            // RemoveDiagnostic and mb_CompleteExchange find this query by name, so their strings
            // must match this one character for character.
            this.LoadSlotCycle(DeviceNumber, this._diagnostic, $"ТЦС100 №{DeviceNumber} чтение диагностики", TimeSpan.FromMilliseconds(100), 10, this);
        }
        /// <summary>
        /// Сделать диагностику быстрой
        /// </summary>
        public void MakeDiagnosticQuick()
        {
            this.MakeQueryQuick($"ТЦС100 №{DeviceNumber} чтение диагностики");
        }
        /// <summary>
        /// Сделать диагностику медленной
        /// </summary>
        public void MakeDiagnosticSlow()
        {
            this.MakeQuerySlow($"ТЦС100 №{DeviceNumber} чтение диагностики", 1);
        }
        /// <summary>
        /// Остановить чтение диагностики
        /// </summary>
        public void RemoveDiagnostic()
        {
            this.MB.RemoveQuery($"ТЦС100 №{DeviceNumber} чтение диагностики");
        }

        /// <summary>
        /// Number of 10-bit discrete input groups held in the diagnostic block.
        /// </summary>
        public const int DISKRETINPUTS_CNT = 4;

        public BitArray GetDiskretInputs(int index)
        {
            // Only indices 0 to 3 pass this check; 4 or more throws.
            if (index >= DISKRETINPUTS_CNT) throw new ArgumentOutOfRangeException("index", DISKRETINPUTS_CNT, "Diskret inputs index must be less than " + DISKRETINPUTS_CNT.ToString());

            // The diagnostic words become bytes through TOBYTES(false). BitArray numbers the bits
            // from bit 0 of the first byte, so group 2, for example, takes bits 20 through 29.
            byte[] bits = _diagnostic.Value.TOBYTES(false);
            BitArray bArray = new BitArray(bits);
            BitArray resultArray = new BitArray(10);
            int position = 0;
            for (int i = index * 10; i < index * 10 + 10; i++)
            {
                resultArray[position++] = bArray[i];
            }
            return resultArray;
        }

        public BitArray GetDiskretOutputs()
        {
            // Only the low byte of diagnostic word 4 is used, which gives 8 output bits with bit 0
            // first.
            var buff = new byte[] { _diagnostic.Value[4].LOBYTE() };
            return new BitArray(buff);
        }
        /// <summary>
        /// Читается со старшего разряда
        /// </summary>
        public const int KISINPUTS_CNT = 6;
        /// <summary>
        /// Присутствие контрольного тока на вхоах КИС начиная с 16-го разряда диагностики (0 - нет, 1 - есть) 
        /// </summary>
        public const int KISINPUTS_OFFSET = 8;
        /// <returns>6 байт кисов, где первый - наличие КИС1 на входах, остальные присутствие обрыва на входах</returns>
        public byte[] GetKISInputs()
        {
            byte[] bits = new byte[KISINPUTS_CNT];
            // Word offset 8 is byte offset 16, so bytes 16 to 21 of the diagnostic block are
            // copied.
            Array.ConstrainedCopy(_diagnostic.Value.TOBYTES(false), KISINPUTS_OFFSET * 2, bits, 0, KISINPUTS_CNT);
            return bits;
        }

        #endregion Диагностика

        #region Дата/время

        public event Handler TimeLoadOk;
        public event Handler TimeLoadFail;
        /// <summary>
        /// Начать цикл чтения даты/времени (1 секунда)
        /// </summary>
        public void LoadTimeCycle()
        {
            // Polls once per second under a name that StopReadingTime and mb_CompleteExchange also
            // use.
            this.LoadSlotCycle(DeviceNumber, this._datetime, $"LoadDateTime{DeviceNumber}", TimeSpan.FromMilliseconds(1000), 10, this);
        }
        /// <summary>
        /// Записать дату/время
        /// </summary>
        public void WriteTime()
        {
            // Writes the whole date/time slot with whatever values were set through the TIME_
            // properties.
            this.SaveSlot(DeviceNumber, this._datetime, $"SaveTime{DeviceNumber}", this, new TimeSpan());
        }
        /// <summary>
        /// Остановить чтение даты/времени
        /// </summary>
        public void StopReadingTime()
        {
            this.MB.RemoveQuery($"LoadDateTime{DeviceNumber}");
        }

        /// <summary>
        /// The fields sit on even word indices of the slot: year 0, month 2, date 4, hour 8,
        /// minutes 10, seconds 12 and milliseconds 14. Index 6 and the odd indices are not exposed
        /// here.
        /// </summary>
        public ushort TIME_YEAR
        {
            get { return this._datetime.Value[0]; }
            set { this._datetime.Value[0] = value; }
        }
        public ushort TIME_MONTH
        {
            get { return this._datetime.Value[2]; }
            set { this._datetime.Value[2] = value; }
        }
        public ushort TIME_DATE
        {
            get { return this._datetime.Value[4]; }
            set { this._datetime.Value[4] = value; }
        }
        public ushort TIME_HOUR
        {
            get { return this._datetime.Value[8]; }
            set { this._datetime.Value[8] = value; }
        }
        public ushort TIME_MINUTES
        {
            get { return this._datetime.Value[10]; }
            set { this._datetime.Value[10] = value; }
        }
        public ushort TIME_SECONDS
        {
            get { return this._datetime.Value[12]; }
            set { this._datetime.Value[12] = value; }
        }
        public ushort TIME_MSECONDS
        {
            get { return this._datetime.Value[14]; }
            set { this._datetime.Value[14] = value; }
        }

        #endregion Дата/время

        #region Загрузка конфигурации из файла
        /// <summary>
        /// Загружает конфигурацию
        /// </summary>
        /// <param name="binFileName">Полное имя файла</param>
        /// <returns>Загруженный массив</returns>
        public byte[] Deserialize(string binFileName)
        {
            var xdoc = new XmlDocument();
            try
            {
                // Malformed XML, and a NullReferenceException while the slots are filled, are both
                // reported as a FileLoadException that carries the file name.
                xdoc.Load(binFileName);
            }
            catch (XmlException)
            {
                throw new FileLoadException("Файл уставок ТЦС100 поврежден", binFileName);
            }

            // Each slot is a working buffer with its own address range. The XML node assigned to
            // each slot, not the address order, decides where its data lands in the image built
            // below.
            Device.slot mainSlot = new slot(0x520, 0x560);

            Device.slot groupSwitch1 = new slot(0x560, 0x5A0);
            Device.slot groupSwitch2 = new slot(0x300, 0x340);
            Device.slot groupSwitch3 = new slot(0x340, 0x380);
            Device.slot groupSwitch4 = new slot(0x380, 0x3C0);
            Device.slot groupSwitch5 = new slot(0x3C0, 0x400);
            Device.slot groupSwitch6 = new slot(0x500, 0x520);
            Device.slot groupSwitch7 = new slot(0x400, 0x420);

            List<ushort> ushortConfig = new List<ushort>();
            try
            {
                // Each section is base64 text inside its node; a missing node leaves that slot's
                // value as it was when the slot was created.
                DeserializeSlot(xdoc, "/CS/Коммутация", mainSlot);

                DeserializeSlot(xdoc, "/CS/Блокировки", groupSwitch1);
                DeserializeSlot(xdoc, "/CS/Дискрет_конфиг1", groupSwitch2);
                DeserializeSlot(xdoc, "/CS/Дискрет_конфиг2", groupSwitch3);
                DeserializeSlot(xdoc, "/CS/Дискрет_конфиг3", groupSwitch4);
                DeserializeSlot(xdoc, "/CS/Дискрет_конфиг4", groupSwitch5);
                DeserializeSlot(xdoc, "/CS/Кис_конфиг", groupSwitch6);
                DeserializeSlot(xdoc, "/CS/Реле", groupSwitch7);
            }
            catch (NullReferenceException)
            {
                throw new FileLoadException("Файл уставок ТЦС100 поврежден", binFileName);
            }
            #region Config
            // The image is assembled in a fixed order: 256 words from the four discrete
            // configuration blocks, 256 relay words of which only 6 are filled, 32 KIS words, 40
            // plus 24 words from the switching slot, 40 plus 24 from the blocking slot, then 96
            // zero words, 768 words in all.
            ushort[] switchResultMass = new ushort[256];
            Array.ConstrainedCopy(groupSwitch2.Value, 0, switchResultMass, 0, 64);
            Array.ConstrainedCopy(groupSwitch3.Value, 0, switchResultMass, 64, 64);
            Array.ConstrainedCopy(groupSwitch4.Value, 0, switchResultMass, 128, 64);
            Array.ConstrainedCopy(groupSwitch5.Value, 0, switchResultMass, 192, 64);
            ushortConfig.AddRange(switchResultMass);

            ushort[] relaySetpointsMass = new ushort[256];
            Array.ConstrainedCopy(groupSwitch7.Value, 0, relaySetpointsMass, 0, 6);
            ushortConfig.AddRange(relaySetpointsMass);

            ushort[] diskretsResultMass = new ushort[32];
            Array.ConstrainedCopy(groupSwitch6.Value, 0, diskretsResultMass, 0, 32);
            ushortConfig.AddRange(diskretsResultMass);

            ushort[] GroupConfigMass = new ushort[40];
            Array.ConstrainedCopy(mainSlot.Value, 0, GroupConfigMass, 0, 40);
            ushortConfig.AddRange(GroupConfigMass);
            ushort[] indArr = new ushort[24];
            // Words 40 to 45 of the switching slot go into a 24-word block whose other 18 words
            // stay zero; the blocking slot is handled the same way below.
            Array.ConstrainedCopy(mainSlot.Value, 40, indArr, 0, 6);
            ushortConfig.AddRange(indArr);

            ushort[] groupHorMass = new ushort[40];
            Array.ConstrainedCopy(groupSwitch1.Value, 0, groupHorMass, 0, 40);
            ushortConfig.AddRange(groupHorMass);
            ushort[] indHorArr = new ushort[24];
            Array.ConstrainedCopy(groupSwitch1.Value, 40, indHorArr, 0, 6);
            ushortConfig.AddRange(indHorArr);
            ushortConfig.AddRange(new ushort[96]);
            #endregion
            return ushortConfig.ToArray().TOBYTES(false);
        }

        private void DeserializeSlot(XmlDocument doc, string nodePath, Device.slot slot)
        {
            XmlNode node = doc.SelectSingleNode(nodePath);
            // The bytes become words through TOWORDS(true). If a section decodes to fewer words
            // than Deserialize later copies from it, Array.ConstrainedCopy throws
            // ArgumentException.
            if(node != null) slot.Value = Convert.FromBase64String(node.InnerText).TOWORDS(true);
        }
        #endregion
        #region Квитирование
        /// <summary>
        /// With default numbering, START is 0, STOP 1, CVIT 2 and END 3; this number is what gets
        /// written to the device.
        /// </summary>
        public enum LogicCommand {START, STOP, CVIT, END};
        /// <summary>
        /// Записывает квитируюшую команду в дефвайс
        /// </summary>
        public void SendCvitCommand(LogicCommand command)
        {
            // Sets word 0 of the one-word command slot, then writes it under a name that
            // mb_CompleteExchange maps to CvitCommandSaveOk or CvitCommandSaveFail.
            this._commandSlot.Value[0] = (ushort) command;
            this.SaveSlot(DeviceNumber, this._commandSlot, $"ТЦС100 №{DeviceNumber} квит.команда", this);
        }
        public event Handler CvitCommandSaveOk;
        public event Handler CvitCommandSaveFail;
        /// <summary>
        /// Останавливает чтене слота логической команды
        /// </summary>
        public void RemoveLogicCommand()
        {
            this.MB.RemoveQuery($"ТЦС100 №{DeviceNumber} лог.команда.чтение");
        }
        #endregion

        /// <summary>
        /// Every completed query on the shared Modbus object arrives here. Each branch compares the
        /// name with one that includes this device's number, so queries of other devices fall
        /// through, and the base handler runs after the branches.
        /// </summary>
        protected override void mb_CompleteExchange(object sender, Query query)
        {
            if (query.name == $"LoadDateTime{this.DeviceNumber}")
            {
                this.Raise(query, this.TimeLoadOk, this.TimeLoadFail, ref this._datetime);
            }
            if (query.name == $"ТЦС100 №{this.DeviceNumber} квит.команда")
            {
                this.Raise(query, this.CvitCommandSaveOk, this.CvitCommandSaveFail);
            }
            if (query.name == $"ТЦС100 №{this.DeviceNumber} чтение диагностики")
            {
                this.Raise(query, DiagnosticLoadOk, DiagnosticLoadFail, ref this._diagnostic);
            }
            if (query.name == $"LoadJournalInfo{DeviceNumber}")
            {
                Raise(query, AlarmJournalInfoLoadOk, AlarmJournalInfoLoadFail, ref this._alarmJounalSettings);
            }
            // Journal slot names carry the slot index after ':'; other names contain no ':' and
            // keep their full text in parts[0].
            string[] parts = query.name.Split(':');
            if (parts[0] == $"LoadJournalSlot{DeviceNumber}")
            {
                if (query.fail == 0)
                {
                    // The reply's words, up to that slot's length, are copied into the indexed
                    // slot and then handed to the journal, which appends them. AlarmJournalLoadOk
                    // fires for each slot, and AllAlarmJournalLoadOk only when the journal is
                    // complete.
                    Array.ConstrainedCopy(query.readBuffer.TOWORDS(true), 0, this._alarmJounal[Convert.ToInt32(parts[1])].Value, 0, this._alarmJounal[Convert.ToInt32(parts[1])].Value.Length);
                    this.journal.AddValues(this._alarmJounal[Convert.ToInt32(parts[1])].Value);
                    if (this.AlarmJournalLoadOk != null)
                    {
                        this.AlarmJournalLoadOk.Invoke(this);
                    }
                }
                else
                {
                    // A failed slot adds no words, so the journal never fills and
                    // AllAlarmJournalLoadOk is not raised for this read.
                    if (this.AlarmJournalLoadFail != null)
                    {
                        this.AlarmJournalLoadFail.Invoke(this);
                    }
                }
            }
            base.mb_CompleteExchange(sender, query);
        }

        #region INodeView Members
        /// <summary>
        /// Builds a new list on every access, holding the three labels that SwitchVersion
        /// understands.
        /// </summary>
        public List<string> Versions => new List<string>() { OLD_VERSION, MID_VERSION, NEW_VERSION };

        private string SwitchVersion(string deviceVersion)
        {
            switch (deviceVersion)
            {
                case OLD_VERSION: return "6.0.00";
                case MID_VERSION: return "7.0.01";
                case NEW_VERSION: return "8.1.00";
                default: return deviceVersion;
            }
        }

        // Вкладки
        public Type[] Forms
        {
            // Because && binds tighter than ||, the test reads major > 8, or major 8 with minor ≥
            // 1. Version 8.0 gives three tabs, while 8.1 or 9.0 gives four.
            get
            {
                // The extra information tab is added from version 8.1 on.
                if (this._version.Value.Version1 > 8 || this._version.Value.Version1 == 8 && this._version.Value.Version2 >= 1)
                {
                    return new Type[]
                {
                    typeof(CsConfigurationForm),
                    typeof(CS_DiagnosticForm),
                    typeof(CsAlarmJournalForm),
                    typeof(PoInformationForm),
                };
                }
                return new Type[]
               {
                    typeof(CsConfigurationForm),
                    typeof (CS_DiagnosticForm),
                    typeof(CsAlarmJournalForm),
               };

            }
        }
        [XmlIgnore]
        [Browsable(false)]
        public Type ClassType => typeof(CS);
        [XmlIgnore]
        [Browsable(false)]
        public bool ForceShow => false;
        [XmlIgnore]
        [Browsable(false)]
        public Image NodeImage => AssemblyResourses.Resources.picon;
        [Browsable(false)]
        public string NodeName => "ТЦС100";
        [XmlIgnore]
        [Browsable(false)]
        public INodeView[] ChildNodes => new INodeView[0];
        [XmlIgnore]
        [Browsable(false)]
        public bool Deletable => true;
        #endregion

        #region Журнал аварий
        /// <summary>
        /// Один запист журнала аварий ТЦС100
        /// </summary>
        public class AlarmJournalRecord
        {
            #region Поля
            /// <summary>
            /// Длина записи журнала в бд
            /// </summary>
            public static readonly int RECORD_LENGTH = 32;
            /// <summary>
            /// Number of KIS bytes shown: the first byte plus five more, taken from the 8 bytes of
            /// the four kis words.
            /// </summary>
            private const int kisLength = 6;
            private ushort[] diskret = new ushort[4];
            private ushort[] rele = new ushort[4];
            private ushort[] kis = new ushort[4];
            private ushort[] time = new ushort[8];
            private ushort journalType;
            private ushort journalVol;
            private string relay = string.Empty;
            private string kiss = string.Empty;
            /// <summary>
            /// Indexed by journalType. There are 22 messages, so types 0 to 21 have text.
            /// </summary>
            private List<string> messList = new List<string>()
            {
                   "КИС", 
                   "Дискретные входы", 
                   "Реле",
                   "Питание включено",
                   "Сброс журнала",
                   "Квитирование",
                   "Квитирование по дискретному входу",
                   "Звуковая сигнализация",
                   "Неисправность",
                   "Модуль КИС1 неисправен",
                   "Модуль КИС2 неисправен",
                   "Модуль реле неисправен",
                   "Модуль дискр. входов неисправен",
                   "Конфигурация изменена",
                   "Ошибка RTCLOCK",
                   "Модуль КИС1 исправен",
                   "Модуль КИС2 исправен",
                   "Модуль реле исправен",
                   "Модуль дискр. входов исправен",
                   "Наличие контрольного тока КИС",
                   "Отсутствие контрольного тока КИС",
                   "Устройство отключено"
            };
            #endregion
            #region Свойства
            public string Time
            {
                get
                {
                    // Shows the date, then the time. With time = {1,2,3,0,4,5,6,7} the text is
                    // "03.02.01  04:05:06.007"; word 3 is not shown.
                    return this.time[2].ToString("00") + "." + this.time[1].ToString("00") +
                           "." + this.time[0].ToString("00") + "  " + this.time[4].ToString("00") +
                           ":" + this.time[5].ToString("00") + ":" + this.time[6].ToString("00") + "." + this.time[7].ToString("000");
                }
            }

            public string Message
            {
                get
                {
                    // Any type of 22 or more falls outside the list and shows "ОШИБКА".
                    if (this.messList.Count > this.journalType)
                    {
                        return this.messList[this.journalType];
                    }
                    else
                    {
                        return "ОШИБКА";
                    }
                }
            }

            public string Discret_1 => this.discrets[0];

            public string Discret_2 => this.discrets[1];

            public string Discret_3 => this.discrets[2];

            public string Discret_4 => this.discrets[3];

            public string Relay => this.relay;

            public string Kis => this.kiss;

            public string Value => this.journalVol.ToString();
            #endregion
            #region Методы инициализации

            #region values
            /// <summary>
            /// Reads at least 24 words of one 32-word record: 0-3 discrete, 4-7 relay, 8-11 KIS, 13
            /// event type, 14 value and 16-23 time; words 12, 15 and 24-31 are not read. The value
            /// is stored plus one, so a raw 0 shows as "1". The Prepare calls come last because
            /// they read the arrays filled above.
            /// </summary>
            public void Initialize(ushort[] values)
            {
                Array.Copy(values, 0, this.diskret, 0, this.diskret.Length);
                Array.Copy(values, 4, this.rele, 0, this.rele.Length);
                Array.Copy(values, 8, this.kis, 0, this.kis.Length);
                this.journalType = values[13];
                this.journalVol = (ushort)(values[14] + 1);
                Array.Copy(values, 16, this.time, 0, this.time.Length);
                this.PrepareDiscrets();
                this.PrepareRelay();
                this.PrepareKiss();
            }
            #endregion

            #region Discrets
            private string[] discrets;
            private void PrepareDiscrets()
            {
                this.discrets = new string[4];
                // Five bytes give 40 bits, four groups of 10: the low and high bytes of words 0
                // and 1, then the low byte of word 2.
                BitArray bits = new BitArray(new byte[]
                {
                    this.diskret[0].LOBYTE(), 
                    this.diskret[0].HIBYTE(), 
                    this.diskret[1].LOBYTE(), 
                    this.diskret[1].HIBYTE(), 
                    this.diskret[2].LOBYTE(), 
                });
                string bitStr = this.BitsToString(bits);
                int indexDiscret = 0;
                // Characters 0-9 go to group 0, 10-19 to group 1, and so on. At each multiple of
                // 10 after 0 the group index advances before the character is appended, so group 3
                // ends with character 39.
                for (int i = 0; i < bitStr.Length; i++)
                {
                    if (i % 10 == 0 && i != 0)
                    {
                        indexDiscret++;
                        this.discrets[indexDiscret] += bitStr[i];
                    }
                    else
                    {
                        this.discrets[indexDiscret] += bitStr[i];
                    }
                }
            }
            #endregion

            #region Rele
            private void PrepareRelay()
            {
                // Only the low byte of relay word 0 is shown, as 8 bits.
                byte val = this.rele[0].LOBYTE();
                BitArray bits = new BitArray(new byte[] { val });
                this.relay = this.AddZeroMass(bits, 8);
            }
            /// <summary>
            /// Добавляет в битовый массив нули
            /// </summary>
            private string AddZeroMass(BitArray bits, int numCount)
            {
                // Each bit adds a 4-character cell, so 8 bits give 32 characters. With numCount 8
                // the limit numCount*5 is 40, so neither the padding nor the trimming step changes
                // the relay string.
                string result = "";
                for (int i = 0; i < bits.Count; i++)
                {
                    if (bits[i])
                    {
                        result += " 1  ";
                    }
                    else
                    {
                        result += " 0  ";
                    }
                }
                if (result.Length < numCount * 5)
                {
                    for (int i = result.Length; i < numCount; i++)
                    {
                        result += " 0  ";
                    }
                }
                if (result.Length > numCount * 5)
                {
                    result = result.Remove(numCount * 5 - 1);
                    result = result.Remove(numCount * 5);
                }
                return result;
            }
            #endregion

            #region KISS
            private void PrepareKiss()
            {
                // The four kis words become 8 bytes. The first byte is printed as a decimal
                // number, and bytes 1 to 5 are each printed with their digits reversed (12 becomes
                // "21"), separated by spaces; bytes 6 and 7 are not used.
                byte[] bytes = this.kis.TOBYTES(false);
                this.kiss += bytes[0].ToString("0");
                for (int i = 1; i < kisLength; i++)
                {
                    string temp = bytes[i].ToString("0");
                    char[] tempChar = temp.ToCharArray();
                    Array.Reverse(tempChar);
                    temp = new string(tempChar);
                    this.kiss += " " + temp;
                }
                char[] chr = this.kiss.ToCharArray();
                this.kiss = new string(chr);
            }
            #endregion
            /// <summary>
            /// One character per bit, bit 0 first, following BitArray's order from the low bit of
            /// the first byte.
            /// </summary>
            private string BitsToString(BitArray bits)
            {
                string result = "";
                for (int i = 0; i < bits.Count; i++)
                {
                    if (bits[i])
                    {
                        result += "1";
                    }
                    else
                    {
                        result += "0";
                    }
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// Decodes the journal settings block: word 0 is the current record position and word 1 the
        /// number of records.
        /// </summary>
        private class AlarmJournalInfo
        {
            private int _recordsCount;
            private int _currentRecord;

            public int RecordsCount
            {
                get { return this._recordsCount; }
            }

            public int CurrentRecord
            {
                get { return this._currentRecord; }
            }

            public AlarmJournalInfo(ushort[] values)
            {
                this._currentRecord = values[0];
                this._recordsCount = values[1];
            }
        }

        /// <summary>
        /// Collects the raw words of the whole journal from successive slot reads. Once all of them
        /// have arrived, it builds the record array and raises RecordsReady with a null sender.
        /// </summary>
        public class AlarmJournal
        {
            private AlarmJournalInfo jInfo;
            private AlarmJournalRecord[] records;
            private int lastValIndex;
            private ushort[] values;
            public Handler RecordsReady;
            private int slotsCount;

            public AlarmJournalRecord[] Records
            {
                get { return this.records; }
            }

            public int SlotsCount
            {
                get { return this.slotsCount; }
            }

            public AlarmJournal(ushort[] journalInfo, ref Device.slot[] slots)
            {
                // records must be sized before GetSlots runs, because the total length comes from
                // its length. The slots array is handed back through ref so the owner can queue
                // one read per slot.
                this.jInfo = new AlarmJournalInfo(journalInfo);
                this.records = new AlarmJournalRecord[this.jInfo.RecordsCount];
                slots = this.GetSlots(0x610);
                this.slotsCount = slots.Length;
            }

            /// <summary>
            /// Определяет по количеству записей журнала и размеру записи число слотов для сохранения всего журнала
            /// </summary>
            /// <param name="start">Начальный адрес обращенгия к устройству</param>
            private Device.slot[] GetSlots(ushort start)
            {
                // Splits 32 words per record into 64-word reads starting at address start, with a
                // shorter last read for any remainder. For example, 5 records are 160 words,
                // giving 0x610-0x650, 0x650-0x690 and 0x690-0x6B0; 4 records give two full slots,
                // and 0 records give none. The values buffer is allocated here to the same total.
                int maxLength = 64;
                int todalLength = AlarmJournalRecord.RECORD_LENGTH * this.records.Length;
                this.values = new ushort[todalLength];
                int slotCount = todalLength / maxLength;
                int lastSlotLen = todalLength % maxLength;
                if (lastSlotLen > 0) slotCount++;
                Device.slot[] slots = new Device.slot[slotCount];
                ushort startI = start;
                if (lastSlotLen == 0)
                {
                    for (int i = 0; i < slotCount; i++)
                    {
                        slots[i] = new Device.slot(startI, (ushort) (startI + maxLength));
                        startI += (ushort) maxLength;
                    }
                }
                else
                {
                    for (int i = 0; i < slotCount - 1; i++)
                    {
                        slots[i] = new Device.slot(startI, (ushort) (startI + maxLength));
                        startI += (ushort) maxLength;
                    }
                    slots[slotCount - 1] = new Device.slot(startI, (ushort) (startI + lastSlotLen));
                }
                return slots;
            }

            public void AddValues(ushort[] val)
            {
                // Chunks are appended in the order they arrive, not by slot index, so records line
                // up only if replies come back in the order the reads were queued. A chunk that
                // would run past the end of values makes Array.Copy throw.
                Array.Copy(val, 0, this.values, this.lastValIndex, val.Length);
                lastValIndex += val.Length;
                if (this.lastValIndex == this.values.Length)
                {
                    this.InitialiseRecords();
                    this.lastValIndex = 0;
                    if (this.RecordsReady != null)
                    {
                        this.RecordsReady.Invoke(null);
                    }
                }
            }

            private void InitialiseRecords()
            {
                int startValIndex = 0;
                for (int i = 0; i < this.records.Length; i++)
                {
                    // Each record takes the next 32-word slice of values.
                    ushort[] tmpArray = new ushort[AlarmJournalRecord.RECORD_LENGTH];
                    Array.Copy(this.values, startValIndex, tmpArray, 0, tmpArray.Length);
                    this.records[i] = new AlarmJournalRecord();
                    this.records[i].Initialize(tmpArray);
                    startValIndex += tmpArray.Length;
                }
                // When the position differs from the count, the array is rotated so it starts at
                // CurrentRecord, then the whole array is reversed. For example, 5 records with
                // current 2 give r2,r3,r4,r0,r1, which reverses to r1,r0,r4,r3,r2. A position
                // above the count makes length1 negative, and Array.Copy throws.
                if (this.jInfo.CurrentRecord != this.jInfo.RecordsCount)
                {
                    AlarmJournalRecord[] tempArray = new AlarmJournalRecord[this.jInfo.RecordsCount];
                    int length1 = this.jInfo.RecordsCount - this.jInfo.CurrentRecord;
                    int length2 = this.jInfo.CurrentRecord;
                    int start2 = this.jInfo.RecordsCount - length1;
                    Array.Copy(this.records, start2, tempArray, 0, length1);
                    Array.Copy(this.records, 0, tempArray, length1, length2);
                    this.records = tempArray;
                }
                Array.Reverse(this.records);
            }
        }
        #endregion
    }
}

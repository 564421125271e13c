/*
 * Represents one КЛ unit on a Modbus connection. It maps the unit's memory areas to MemoryEntity
 * objects at fixed word addresses and hands them to the forms listed in Forms, which read and
 * write through them. It also supplies the device-tree node data, the version list and a version
 * read, builds journal entities on request, and passes notifications between forms through four
 * events raised by public methods. Only the Modbus constructor makes the device usable: it
 * attaches the CompleteExchange handler through the MB setter, creates every memory entity and
 * loads the shared text tables. The parameterless constructor for the serializer does none of
 * this.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.Forms.Queries;
using SYREDOR.Framework;
using SYREDOR.Interfaces;
using SYREDOR.Kl.Structures;
using SYREDOR.Kl.Structures.IntermediateStructures;
using SYREDOR.MBServer;
using ComponentModel = System.ComponentModel;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Класс устройства Кл
    /// </summary>
    public class KlDevice : Device, IDeviceView, INodeView, IDeviceVersion
    {
        #region Переменные

        /// <summary>
        /// Входы выходы МЛК 1.х
        /// </summary>
        private MemoryEntity<UIORam> _uioRam;

        /// <summary>
        /// Входы выходы МЛК 2.х
        /// </summary>
        private MemoryEntity<UIORamV2_0> _uioRamV2;

        /// <summary>
        /// Время
        /// </summary>
        private MemoryEntity<Clock> _clock;

        /// <summary>
        /// Аварии
        /// </summary>
        private MemoryEntity<SysErr> _sysErr;

        /// <summary>
        /// Статрый конфиг USB
        /// </summary>
        private MemoryEntity<MemConfigUSB> _configUsb;

        /// <summary>
        /// Старый конфиг RS-485
        /// </summary>
        private MemoryEntity<MemConfigRS485> _configRs485;

        /// <summary>
        /// Количество запросов
        /// </summary>
        private MemoryEntity<QueryCount> _queryCount;

        /// <summary>
        /// Запросы к модулям
        /// </summary>
        private MemoryEntity<MemConfigRequest> _configRequest;
        
        /// <summary>
        /// Синхронизация времени
        /// </summary>
        private MemoryEntity<ClockConfig> _clockConfig;
        /// <summary>
        /// Конфигурация часов 
        /// </summary>
        private MemoryEntity<NewClockConfig> _newClockConfig;

        /// <summary>
        /// Версия
        /// </summary>
        private MemoryEntity<VersionDevice> _version;
        
        /// <summary>
        /// Калибровка аналога
        /// </summary>
        private MemoryEntity<AnalogExtConfig> _calibrovkaAnalog;

        /// <summary>
        /// Калибровка гистерезиса
        /// </summary>
        private MemoryEntity<GisterezisExtConfig> _calibrovkaGister;

        /// <summary>
        /// Выводимое усройством значение
        /// </summary>
        private MemoryEntity<SomeStruct> _outputSignal;

        /// <summary>
        /// Логическая программа ОЗУ
        /// </summary>
        private MemoryEntity<SomeStruct> _logicProg;

        /// <summary>
        /// Логическая программа константы
        /// </summary>
        private MemoryEntity<SomeStruct> _logicProgConst;

        /// <summary>
        /// Регистр СЛ
        /// </summary>
        private MemoryEntity<RegLogicProg> _regLogicProg;

        /// <summary>
        /// Entity at word 2112, exposed as SaveSCLP and created in InitStructures like the other
        /// fields.
        /// </summary>
        private MemoryEntity<SomeStruct> _saveSCLP;

        /// <summary>
        /// Сигнатура  ЛС
        /// </summary>
        private MemoryEntity<SomeStruct> _logicSignature;

        /// <summary>
        /// Системный журнал
        /// </summary>
        private MemoryEntity<JournalHeader> _sysJournalHeader;

        /// <summary>
        /// Журнал логики
        /// </summary>
        private MemoryEntity<JournalHeader> _logicJournalHeader;

        #endregion Переменные

        /// <summary>
        /// Событие вычитывающее количество запросов с прибора
        /// </summary>
        public event ReadCountOfRequest ReadNewCount;

        /// <summary>
        /// Вычитывает конец шкалы с прибора
        /// </summary>
        public event ReadEndOfScale ReadNewLimit;

        /// <summary>
        /// Обновляет информацию по RS485
        /// </summary>
        public event ReadMasterSlaveConfig ReadRs485Config;

        /// <summary>
        /// Проверяет необходимо ли сбрасывать бит
        /// </summary>
        public event CheckBitAmpl CheckBit;

        /// <summary>
        /// Пустой конструктор для сериализатора
        /// </summary>
        public KlDevice()
        {
            // Only sets HaveVersion. MB and every memory entity stay null, so the entity
            // properties return null and LoadVersion throws NullReferenceException on _version.
            this.Init();
        }

        /// <summary>
        /// Конструктор устройства КЛ
        /// </summary>
        public KlDevice(Modbus mb)
            : this(mb, false)
        {
        }

        /// <summary>
        /// Конструктор устройства КЛ
        /// </summary>
        public KlDevice(Modbus mb, bool log)
        {
            // Order matters here. Init runs first, then MB is assigned before Logging is touched.
            // The setter silently ignores null, so a null Modbus leaves MB null and the next line
            // throws NullReferenceException.
            this.Init();
            this.MB = mb;
            this.MB.Logging = log;

            // The memory entities are created only after MB is assigned, and each one is given
            // this device as its owner.
            this.InitStructures();
            // Reloads the static text tables shared by every device, so a device constructed later
            // replaces the tables that earlier devices read.
            Strings.Init();
        }

        /// <summary>
        /// Реконектирует modbus по другому com-порту
        /// </summary>
        [XmlIgnore]
        [ComponentModel.TypeConverter(typeof(RussianExpandableObjectConverter))]
        public override Modbus MB
        {
            get
            {
                return this.mb;
            }
            set
            {
                // A null assignment is ignored, and the current connection and its handler stay in
                // place.
                if (value == null) return;
                if (this.mb != null)
                {
                    // Detaching from the old connection first keeps its completed exchanges from
                    // reaching mb_CompleteExchange after a reconnect. Assigning the same instance
                    // again detaches and reattaches it, which leaves a single subscription.
                    this.mb.CompleteExchange -= this.mb_CompleteExchange;
                }

                this.mb = value;
                this.mb.CompleteExchange += this.mb_CompleteExchange;
            }
        }

        /// <summary>
        /// Начальная инициализация
        /// </summary>
        private void Init()
        {
            this.HaveVersion = true;
        }

        /// <summary>
        /// Инициализация презентаций
        /// </summary>
        private void InitStructures()
        {
            // Start addresses are Modbus word addresses on the unit. UIORam and UIORamV2_0 both
            // start at 2048, giving the two layouts that the field comments assign to module
            // versions 1.x and 2.x. The caller picks between them.
            this._uioRam = new MemoryEntity<UIORam>("RAM ввода-вывода", this, 2048, 64);
            this._uioRamV2 = new MemoryEntity<UIORamV2_0>("RAM ввода-вывода новых МЛК",this, 2048, 64);
            this._clock = new MemoryEntity<Clock>("Часы реального времени", this, 2064, 64);
            this._sysErr = new MemoryEntity<SysErr>("Системные ошибки", this, 2120, 64);
            this._configUsb = new MemoryEntity<MemConfigUSB>("USB", this, 4096, 64);
            this._configRs485 = new MemoryEntity<MemConfigRS485>("RS-485", this, 4104, 64);
            this._queryCount = new MemoryEntity<QueryCount>("Количество запросов", this, 4120, 64);
            this._configRequest = new MemoryEntity<MemConfigRequest>("Запросы к модулям", this, 4124, 64);
            this._calibrovkaAnalog = new MemoryEntity<AnalogExtConfig>("Конфигурация аналогового канала", this, 5376, 64);
            this._calibrovkaGister = new MemoryEntity<GisterezisExtConfig>("Калибровка гистерезиса", this, 5379, 64);
            this._outputSignal = new MemoryEntity<SomeStruct>("Выводимое значение", this, 5383, 64);
            // ClockConfig at 5408 and NewClockConfig at 4112 carry the same caption, so only their
            // type and address tell them apart.
            this._clockConfig = new MemoryEntity<ClockConfig>("Конфигурация часов", this, 5408, 64);
            this._newClockConfig = new MemoryEntity<NewClockConfig>("Конфигурация часов", this, 4112, 64);
            this._version = new MemoryEntity<VersionDevice>("Версия прошивки, устройства и загрузчика", this, 7936, 64);
            // The logic program is split into a constants area at 8192 and the main area at 32768.
            // The two journal headers below sit at 14336 and 18432.
            this._logicProgConst = new MemoryEntity<SomeStruct>("Логическая программа (константы)", this, 8192, 64);
            this._logicProg = new MemoryEntity<SomeStruct>("Логическая программа", this, 32768, 64);
            this._regLogicProg = new MemoryEntity<RegLogicProg>("Регистры логической программы", this, 2080, 64);
            this._saveSCLP = new MemoryEntity<SomeStruct>("Сохранение значения в регистр SCLP", this, 2112, 64);
            this._logicSignature = new MemoryEntity<SomeStruct>("Сигнатура логической программы", this, 5632, 64);
            this._sysJournalHeader = new MemoryEntity<JournalHeader>("Заголовок системного журнала", this, 14336, 64);
            this._logicJournalHeader = new MemoryEntity<JournalHeader>("Заголовок журнала логики", this, 18432, 64);
        }

        #region [IDeviceView Members]

        public MemoryEntity<UIORam> UioRam
        {
            get { return this._uioRam; }
        }

        public MemoryEntity<UIORamV2_0> UioRamV2
        {
            get { return this._uioRamV2; }
        }
        
        /// <summary>
        /// Built anew on every read and never stored. Each call returns a fresh entity at word 7680
        /// with 128 zeroed words and slots computed from them, so values read into one instance are
        /// not seen through another.
        /// </summary>
        public MemoryEntity<SomeStruct> Signature
        {
            get
            {
                MemoryEntity<SomeStruct> signature =
                    new MemoryEntity<SomeStruct>(@"Конфигурация дискрет, реле и светодиодов", this, 7680, 64);

                signature.Values = new ushort[128];
                signature.Slots = QueriesForm.SetSlots(signature.Values, 7680);
                return signature;
            }
        }

        public MemoryEntity<Clock> Clock
        {
            get { return this._clock; }
        }

        public MemoryEntity<SysErr> SysErr
        {
            get { return this._sysErr; }
        }

        public MemoryEntity<VersionDevice> Version
        {
            get { return this._version; }
        }

        public MemoryEntity<MemConfigUSB> ConfigUSB
        {
            get { return this._configUsb; }
        }

        public MemoryEntity<MemConfigRS485> ConfigRs485
        {
            get { return this._configRs485; }
        }

        public MemoryEntity<MemConfigRequest> ConfigRequest
        {
            get { return this._configRequest; }
        }

        public MemoryEntity<QueryCount> QueryCount
        {
            get { return this._queryCount; }
        }
        
        public MemoryEntity<AnalogExtConfig> CalibrovkaAnalog
        {
            get { return this._calibrovkaAnalog; }
        }

        public MemoryEntity<GisterezisExtConfig> CalibrovkaGister
        {
            get { return this._calibrovkaGister; }
        }

        public MemoryEntity<SomeStruct> OutputSignal
        {
            get { return this._outputSignal; }
        }

        public MemoryEntity<ClockConfig> ClockConfig
        {
            get { return this._clockConfig; }
        }

        public MemoryEntity<NewClockConfig> NewClockConfig
        {
            get { return this._newClockConfig; }
        }

        public MemoryEntity<SomeStruct> LogicProg
        {
            get { return this._logicProg; }
        }

        public MemoryEntity<SomeStruct> LogicProgConst
        {
            get { return this._logicProgConst; }
        }

        public MemoryEntity<JournalHeader> SysJournalHeader
        {
            get { return this._sysJournalHeader; }
        }

        public MemoryEntity<JournalHeader> LogicJournalHeader
        {
            get { return this._logicJournalHeader; }
        }

        public MemoryEntity<RegLogicProg> RegLogicProg
        {
            get { return this._regLogicProg; }
        }

        public MemoryEntity<SomeStruct> SaveSCLP
        {
            get { return this._saveSCLP; }
        }

        public MemoryEntity<SomeStruct> LogicSignature
        {
            get { return this._logicSignature; }
        }

        #endregion [IDeviceView Members]
        
        /// <summary>
        /// Browsable(false) and XmlIgnore keep these bookkeeping properties out of the property
        /// grid and out of XML serialization.
        /// </summary>
        [XmlIgnore]
        [ComponentModel.Browsable(false)]
        public Type ClassType
        {
            get
            {
                return typeof(KlDevice);
            }
        }

        [XmlIgnore]
        [ComponentModel.Browsable(false)]
        public bool ForceShow
        {
            get { return false; }
        }

        #region [INodeView Members]

        [XmlIgnore]
        [ComponentModel.Browsable(false)]
        public Image NodeImage
        {
            get
            {
                return Framework.Properties.Resources.blokKSO;
            }
        }

        [ComponentModel.Browsable(false)]
        public string NodeName
        {
            get { return "Блок управления КСО";}
        }

        [XmlIgnore]
        [ComponentModel.Browsable(false)]
        public INodeView[] ChildNodes
        {
            get
            {
                // A new empty array on each call, so this node never shows children in the tree.
                return new INodeView[] { };
            }
        }

        [XmlIgnore]
        [ComponentModel.Browsable(false)]
        public bool Deletable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Form types offered for this node. The array is rebuilt on every read, so callers may
        /// change their copy freely.
        /// </summary>
        public Type[] Forms
        {
            get
            {
                return new Type[] {
                    typeof(KlInOutForm), 
                    typeof(KlConfiguration),
                    typeof(KlJournalsForm),
                    typeof(KlLogicProgramm),
                    typeof(KlQueriesForm)
                };
            }
        }

        #endregion [INodeView Members]
        #region [IDeviceVersion]

        public List<string> Versions
        {
            get
            {
                // A single version entry, returned as a new list each time.
                return new List<string> { "КЛ27" };
            }
        }

        public override void LoadVersion(object deviceObj)
        {
            // Blocks the calling thread for half a second before the read is queued.
            Thread.Sleep(500);
            // Loads the slot that starts at 7936, the same start address as _version, under the
            // key "version" plus the device number, then decodes it into _version. Both steps need
            // InitStructures to have run.
            this.LoadSlot(this.DeviceNumber, new slot(7936, 7960), "version" + this.DeviceNumber, this);
            this._version.LoadStruct();
        }
        #endregion [IDeviceVersion]

        /// <summary>
        /// Sizes a zeroed Journal buffer from the JournalRep record layout, then wraps it in an
        /// entity at startAddress. For length 10 the byte buffer holds 10 records of JournalRep's
        /// word count at two bytes per word.
        /// </summary>
        public MemoryEntity<Journal> GetJournal(string name, string caption, int length, ushort startAddress)
        {
            Journal journal = new Journal(length);

            // A zero-filled buffer sized as length records of JournalRep's size. Values stay zero
            // until they are read from the device.
            journal.InitStruct(new byte[new JournalRep().GetValues().Length * 2 * length]);

            MemoryEntity<Journal> me = new MemoryEntity<Journal>(name, this, startAddress, 64);
            // Slots are derived from this same journal's word values, so their span follows from
            // length and the record size.
            me.Slots = QueriesForm.SetSlots(journal.GetValues(), startAddress);
            me.Value = journal;
            me.Values = journal.GetValues();
            return me;
        }

        #region [Events Raising]

        /// <summary>
        /// CheckBitAmpl carries one flag to its handlers; the three delegates that follow take no
        /// arguments.
        /// </summary>
        public delegate void CheckBitAmpl(bool bit);

        public delegate void ReadCountOfRequest();

        public delegate void ReadEndOfScale();

        public delegate void ReadMasterSlaveConfig();

        /// <summary>
        /// Each raiser checks for subscribers first, so calling it when no form has subscribed does
        /// nothing. Handlers run synchronously on the caller's thread.
        /// </summary>
        public void ReadNewCountOfRequests()
        {
            if (ReadNewCount != null) ReadNewCount.Invoke();
        }

        public void ReadNewEndOfScale()
        {
            if (ReadNewLimit != null) ReadNewLimit.Invoke();
        }

        public void ReadRs485Conf()
        {
            if (ReadRs485Config != null) ReadRs485Config.Invoke();
        }

        /// <summary>
        /// Passes the flag unchanged to every CheckBit handler.
        /// </summary>
        public void CheckSettedBit(bool value)
        {
            if (CheckBit != null) CheckBit.Invoke(value);
        }

        #endregion [Events Raising]
    }
}

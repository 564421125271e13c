/*
 * Represents an МЛК device on a Modbus link. It exposes each of its memory regions as a
 * MemoryEntity bound to a fixed start address. Assigning a non-null Modbus through MB hooks the
 * exchange-complete handler and rebuilds every entity, so the entity fields stay null until that
 * happens. The Signature entity is built anew on each access, and journal entities are built on
 * demand by GetJournal. The three events are raised through public methods, and the view, versions
 * and forms are taken from the КЛ types behind the using aliases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.Forms.Queries;
using SYREDOR.Framework.Properties;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using SYREDOR.Kl.Structures;
using SYREDOR.Kl.Structures.IntermediateStructures;
using MlkInOut = SYREDOR.Kl.KlInOutForm;
using MlkConfiguration = SYREDOR.Kl.KlConfiguration;
using MlkJournals = SYREDOR.Kl.KlJournalsForm;
using MlkLogicProgramm = SYREDOR.Kl.KlLogicProgramm;
using MlkQueriesForm = SYREDOR.Kl.KlQueriesForm;

namespace SYREDOR.MLK
{
    public class MLK : Device, IDeviceView, IDeviceVersion, INodeView
    {
        #region== Переменные ==

        /// <summary>
        /// Both RAM entities start at 0x0800, so they are two layouts over the same region and a
        /// caller picks one by device generation.
        /// </summary>
        private MemoryEntity<UIORam> _uioRam;
        private MemoryEntity<UIORamV2_0> _uioRamV2;
        private MemoryEntity<Clock> _clock;
        private MemoryEntity<SysErr> _sysErr;

        private MemoryEntity<VersionDevice> _version;

        private MemoryEntity<MemConfigUSB> _configUSB;
        private MemoryEntity<MemConfigRS485> _configRS485;
        private MemoryEntity<QueryCount> _queryCount;
        private MemoryEntity<MemConfigRequest> _configRequest;

        private MemoryEntity<ClockConfig> _clockConfig;
        private MemoryEntity<NewClockConfig> _newClockConfig;
        private MemoryEntity<AnalogExtConfig> _calibrovkaAnalog;
        private MemoryEntity<GisterezisExtConfig> _calibrovkaGister;
        /// <summary>
        /// _outputSignal and the other SomeStruct entities carry no typed layout of their own.
        /// </summary>
        private MemoryEntity<SomeStruct> _outputSignal;

        private MemoryEntity<SomeStruct> _logicProg;
        private MemoryEntity<SomeStruct> _logicProgConst;
        private MemoryEntity<RegLogicProg> _regLogicProg;
        private MemoryEntity<SomeStruct> _saveSCLP;
        private MemoryEntity<SomeStruct> _logicSignature;

        private MemoryEntity<JournalHeader> _sysJournalHeader;
        private MemoryEntity<JournalHeader> _logicJournalHeader;
        /// <summary>
        /// Written only by the Signature getter, which replaces it on every read.
        /// </summary>
        private MemoryEntity<SomeStruct> _signature;

        #endregion

        #region Events

        public delegate void ReadCountOfRequest();

        public delegate void ReadEndOfScale();

        public delegate void CheckBitAmpl(bool bit);

        /// <summary>
        /// Raised by ReadNewCountOfRequests and by nothing else shown here.
        /// </summary>
        public event ReadCountOfRequest ReadNewCount;

        public event ReadEndOfScale ReadNewLimit;

        public event CheckBitAmpl CheckBit;
        #endregion

        #region == Конструкторы ==

        /// <summary>
        /// MB is XmlIgnore, so an instance built here, for example by deserialization, has no
        /// entities until a Modbus is assigned to MB.
        /// </summary>
        public MLK()
        {
            this.HaveVersion = true;
        }

        public MLK(Modbus mb):this(mb,false)
        {}
        /// <summary>
        /// Assigning MB here runs InitStructures before Logging is set. mb must not be null,
        /// because the next step dereferences MB.
        /// </summary>
        public MLK(Modbus mb, bool log)
        {
            this.HaveVersion = true;
            this.MB = mb;
            this.MB.Logging = log;
            // The journals are decoded with the КЛ text tables (same map and record format).
            SYREDOR.Kl.Strings.Init();
        }

        #endregion

        [XmlIgnore]
        [TypeConverter(typeof(RussianExpandableObjectConverter))]
        public override Modbus MB
        {
            get
            {
                return base.MB;
            }
            set
            {
                // A null value is stored but leaves the existing entities and handler subscription
                // untouched. A non-null value subscribes mb_CompleteExchange and rebuilds all
                // entities against the new link.
                if ((this.mb = value) != null)
                {
                    this.mb.CompleteExchange += this.mb_CompleteExchange;
                    InitStructures();
                }
            }
        }
        /// <summary>
        /// Each entity gets a display caption, this device as owner, its start word address and the
        /// same 0x40 argument. Two entities share the clock-configuration caption but sit at 0x1520
        /// and 0x1010. Only _signature is not created here.
        /// </summary>
        private void InitStructures()
        {
            this._uioRam = new MemoryEntity<UIORam>("RAM ввода-вывода", this, 0x0800, 0x40);
            // Same start address as _uioRam. Both are always created, whichever generation is
            // attached.
            this._uioRamV2 = new MemoryEntity<UIORamV2_0>("RAM ввода-вывода новых МЛК", this, 0x0800, 0x40);
            this._clock = new MemoryEntity<Clock>("Часы реального времени", this, 0x810, 0x40);
            this._sysErr = new MemoryEntity<SysErr>("Системные ошибки", this, 0x848, 0x40);
            this._configUSB = new MemoryEntity<MemConfigUSB>("USB", this, 0x1000, 0x40);
            this._configRS485 = new MemoryEntity<MemConfigRS485>("RS-485", this, 0x1008, 0x40);
            this._queryCount = new MemoryEntity<QueryCount>("Количество запросов", this, 0x1018, 0x40);
            this._configRequest = new MemoryEntity<MemConfigRequest>("Запросы к модулям", this, 0x101C, 0x40);
            this._calibrovkaAnalog = new MemoryEntity<AnalogExtConfig>("Конфигурация аналогового канала", this, 0x1500, 0x40);
            this._calibrovkaGister = new MemoryEntity<GisterezisExtConfig>("Калибровка гистерезиса", this, 0x1503, 0x40);
            this._outputSignal = new MemoryEntity<SomeStruct>("Выводимое значение", this, 0x1507, 0x40);
            this._clockConfig = new MemoryEntity<ClockConfig>("Конфигурация часов", this, 0x1520, 0x40);
            this._newClockConfig = new MemoryEntity<NewClockConfig>("Конфигурация часов", this, 0x1010, 0x40);
            // 0x1F00 is the same address that LoadVersion reads as a raw slot before it parses
            // this entity.
            this._version = new MemoryEntity<VersionDevice>("Версия прошивки, устройства и загрузчика", this, 0x1F00, 0x40);
            this._logicProgConst = new MemoryEntity<SomeStruct>("Логическая программа (константы)", this, 0x2000, 0x40);
            this._logicProg = new MemoryEntity<SomeStruct>("Логическая программа", this, 0x8000, 0x40);
            this._regLogicProg = new MemoryEntity<RegLogicProg>("Регистры логической программы", this, 0x0820, 0x40);
            this._saveSCLP = new MemoryEntity<SomeStruct>("Сохранение значения в регистр SCLP", this, 0x0840, 0x40);
            this._logicSignature = new MemoryEntity<SomeStruct>("Сигнатура логической программы", this, 0x1600, 0x40);
            this._sysJournalHeader = new MemoryEntity<JournalHeader>("Заголовок системного журнала", this, 0x3800, 0x40);
            this._logicJournalHeader = new MemoryEntity<JournalHeader>("Заголовок журнала логики", this, 0x4800, 0x40);
        }
        #region Memory

        public MemoryEntity<UIORam> UioRam
        {
            get { return this._uioRam; }
        }
        public MemoryEntity<UIORamV2_0> UioRamV2
        {
            get { return this._uioRamV2; }
        }
        public MemoryEntity<SomeStruct> Signature
        {
            get
            {
                // A fresh entity on every get means an earlier returned instance is not updated by
                // later reads through this property. The 128 zeroed words give slots covering
                // 0x1E00 onward.
                this._signature = new MemoryEntity<SomeStruct>("Конфигурация дискрет, реле и светодиодов", this, 0x1E00, 0x40);
                this._signature.Values = new ushort[128];
                // Slots are derived from the buffer length and the base address, so the buffer
                // size and the address must stay in step with the entity's.
                this._signature.Slots = QueriesForm.SetSlots(this._signature.Values, 0x1E00);
                return this._signature;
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
            get { return this._configUSB; }
        }
        public MemoryEntity<MemConfigRS485> ConfigRs485
        {
            get { return this._configRS485; }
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
            get { return _newClockConfig; }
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

        #endregion

        #region IDeviceView

        /// <summary>
        /// Always typeof(MLK), even for subclasses.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public Type ClassType
        {
            get
            {
                return typeof(MLK);
            }
        }
        [XmlIgnore, Browsable(false)]
        public bool ForceShow
        {
            get { return false; }
        }
        [XmlIgnore, Browsable(false)]
        public System.Drawing.Image NodeImage
        {
            get
            {
                return Resources.mlk;
            }
        }
        [Browsable(false)]
        public string NodeName
        {
            get { return "МЛК"; }
        }
        /// <summary>
        /// A new empty array each call, so the node has no children in the tree.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public INodeView[] ChildNodes
        {
            get { return new INodeView[0]; }
        }
        /// <summary>
        /// `new` hides the base member, so a caller sees true only through an MLK-typed reference.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public new bool Deletable
        {
            get { return true; }
        }
        #endregion
        #region IDeviceVersion Members
        /// <summary>
        /// The aliases resolve to the КЛ forms, so this device opens the same form types as КЛ.
        /// </summary>
        public Type[] Forms
        {
            get
            {
                return new[]
                {
                    typeof(MlkInOut), typeof(MlkConfiguration),
                    typeof(MlkJournals), typeof(MlkLogicProgramm),
                    typeof(MlkQueriesForm)
                };
            }
        }
       
        /// <summary>
        /// A new list on each access, so callers may modify it without affecting the next read.
        /// </summary>
        public List<string> Versions => new List<string>() {"МЛК10", "МЛК12", "МЛК13"};

        #endregion

        /// <summary>
        /// Waits 500 ms, then loads words 0x1F00 to 0x1F18 into a slot keyed "version" plus the
        /// device number (device 3 gives "version3"). It then parses _version, which requires MB to
        /// have been assigned first. deviceObj is not read.
        /// </summary>
        public override void LoadVersion(object deviceObj)
        {
            System.Threading.Thread.Sleep(500);
            this.LoadSlot(DeviceNumber, new slot(0x1F00, 0x1F18), "version" + DeviceNumber, this);
            this._version.LoadStruct();
        }

        /// <summary>
        ///     Создает обьект журнала
        /// </summary>
        /// <param name="name">Имя журнала</param>
        /// <param name="caption">Заголовок</param>
        /// <param name="startAddress">Стартовый адрес журнала</param>
        /// <returns>Сущность памяти журнала</returns>
        public MemoryEntity<Journal> GetJournal(string name,string caption, int length,ushort startAddress)
        {
            // Builds a journal entity of length records. The zeroed buffer is the size of JournalRep
            // in bytes * length, so length 0 gives an empty journal with no slots.
            Journal writeJournal = new Journal(length);
            // For example, a record of 8 words and a length of 10 give 8 * 2 * 10 = 160 zero bytes
            // to initialise from.
            writeJournal.InitStruct(new byte[new JournalRep().GetValues().Length * 2 * length]);
            MemoryEntity<Journal> writeJournalEntity = new MemoryEntity<Journal>(name, this, startAddress,0x40);
            // The slots are laid out from the journal's word values starting at startAddress. They
            // must come from the same buffer that is later assigned to Values so that the reads
            // land in the right records.
            writeJournalEntity.Slots = QueriesForm.SetSlots(writeJournal.GetValues(), startAddress);
            // The typed journal and its raw word values are both attached, so callers can use
            // either view of the same journal.
            writeJournalEntity.Value = writeJournal;
            writeJournalEntity.Values = writeJournal.GetValues();
            return writeJournalEntity;
        }

        /// <summary>
        /// Calls every ReadNewCount subscriber synchronously on the caller's thread. With no
        /// subscriber it does nothing.
        /// </summary>
        public void ReadNewCountOfRequests()
        {
            if (ReadNewCount != null)
            {
                ReadNewCount();
            }
        }

        /// <summary>
        /// Calls every ReadNewLimit subscriber synchronously. With no subscriber it does nothing.
        /// </summary>
        public void ReadNewEndOfScale()
        {
            if (ReadNewLimit != null)
            {
                ReadNewLimit();
            }
        }
        
        /// <summary>
        /// Passes value unchanged to every CheckBit subscriber. With no subscriber the value is
        /// dropped.
        /// </summary>
        public void CheckSettedBit(bool value)
        {
            if (CheckBit != null)
            {
                CheckBit(value);
            }
        }
    }
}

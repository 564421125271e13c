/*
 * Models one protection device on a Modbus line. Raw register blocks are held in slot objects at
 * fixed word addresses. Nested wrapper classes decode those words into property-grid values for
 * automatics, external and current defenses, output relays and indicators. Load and Save methods
 * queue named queries through LoadSlot, SaveSlot and related calls, and mb_CompleteExchange later
 * matches each finished query by name, copies its readBuffer into the slot, rebuilds the wrappers
 * and raises the paired OK or Fail event. Wrappers other than CAutomatics hold copies of the
 * words, so Save methods and SerializeBin first pack them back with ToUshort. The alarm journal is
 * read either as a chain of per-record queries into CAlarmJournal or page by page into one slot,
 * and settings are stored as Base64 slot images in an XML file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.Framework;
using SYREDOR.Framework.Image;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using SYREDOR.Forms.Old;
using SYREDOR.MR301.SystemJournal;
using SYREDOR.MR301.SystemJournal.Structures;
using Unicon.Common.Connection;
using Unicon.Common.Connection.Queries;
using SYREDOR.Forms.DeviceSetpointStructures.Bases.DateAndTime;

namespace SYREDOR.MR301
{
    #region [Device]
    /// <summary>
    /// Every query this class queues is named by an operation prefix followed by DeviceNumber.
    /// mb_CompleteExchange recognises a result only by comparing the name against those same
    /// strings, so a renamed prefix must change both in the queuing method and in the matching
    /// branch. The tree-node members near the end serve INodeView, and the form list and completion
    /// handler serve IDeviceView.
    /// </summary>
    public class MPZ02 : Device, IDeviceView, INodeView, IDeviceVersion
    {
        /// <summary>
        /// Структура для записи Журнала Защит
        /// </summary>
        private static ushort _writeAlarmJournalAdress = 0x2008;
        /// <summary>
        /// Static field initializers run in textual order, so this copy and the slot bounds built
        /// from it see the addresses assigned just above. Placing a line ahead of a field it reads
        /// would give it 0. The instance field _alarmJournalRead is built from these values later
        /// still, when an object is created.
        /// </summary>
        private static ushort _writeAlarmJournal = _writeAlarmJournalAdress;
        private static ushort _startAlarmJournalAdress = 0x2200;
        private static ushort _startAlarmJournal = _startAlarmJournalAdress;
        /// <summary>
        /// Marshal.SizeOf returns bytes, and Modbus registers are 16-bit words, hence the division
        /// by 2.
        /// </summary>
        private static ushort _sizeAlarmJournal = (ushort)(Marshal.SizeOf(typeof(AlarmJournal))/ 2);
        /// <summary>
        /// The read slot spans exactly one AlarmJournal structure, starting at 0x2200.
        /// </summary>
        private static ushort _endAlarmJournal = (ushort)(_startAlarmJournal + _sizeAlarmJournal);

        /// <summary>
        /// Чтение диагностики
        /// </summary>
        public event Handler DiagnosticLoadOk;
        /// <summary>
        /// Each Load or Save operation below has an event pair raised from mb_CompleteExchange once
        /// the query with the matching name finishes. This happens either by testing query.fail
        /// directly or through Raise. Every direct call checks the event for null first, so an
        /// event with no subscribers is skipped without error.
        /// </summary>
        public event Handler DiagnosticLoadFail;
        public event Handler DateTimeLoadOk;
        public event Handler DateTimeLoadFail;
        public event Handler InputSignalsLoadOK;
        public event Handler InputSignalsLoadFail;
        /// <summary>
        /// Raised for the AlarmJournalLoadInputSignals query. It reads the same input-signal slot
        /// as LoadInputSignals but reports through this separate pair, so a journal view can
        /// refresh TT and TTNP without firing the handlers that the configuration view attached to
        /// the InputSignals events.
        /// </summary>
        public event Handler AlarmJournalInputSignalsLoadOK;
        public event Handler AlarmJournalInputSignalsLoadFail;
        public event Handler InputSignalsSaveOK;
        public event Handler InputSignalsSaveFail;
        public event Handler ExternalDefensesLoadOK;
        public event Handler ExternalDefensesLoadFail;
        public event Handler ExternalDefensesSaveOK;
        public event Handler ExternalDefensesSaveFail;
        public event Handler TokDefensesLoadOK;
        public event Handler TokDefensesLoadFail;
        public event Handler TokDefensesSaveOK;
        public event Handler TokDefensesSaveFail;
        public event Handler AnalogSignalsLoadOK;
        public event Handler AnalogSignalsLoadFail;
        /// <summary>
        /// AlarmJournalLoadOk, with a lowercase k, marks the end of the chained record-by-record
        /// read into CAlarmJournal. AlarmJournalLoadOK and AlarmJournalLoadFail further down report
        /// one page read into _alarmJournalRead. The names differ only in case, so a subscriber
        /// must pick the one that matches the reading mode it started.
        /// </summary>
        public event Handler AlarmJournalLoadOk;
        /// <summary>
        /// Both events carry the record index parsed from the query name. The OK event fires for
        /// every stored record that is not empty. The Fail event fires when that record's query
        /// fails, and since nothing further is queued in that case the chain ends without
        /// AlarmJournalLoadOk.
        /// </summary>
        public event IndexHandler AlarmJournalRecordLoadOk;
        public event IndexHandler AlarmJournalRecordLoadFail;

            /// <summary>
            /// Загрузка выходных сигналов
            /// </summary>
        public event Handler OutputSignalsLoadOK;
        public event Handler OutputSignalsLoadFail;
        public event Handler OutputSignalsSaveOK;
        public event Handler OutputSignalsSaveFail;
        public event Handler AlarmJournalLoadOK;
        public event Handler AlarmJournalLoadFail;
    
        /// <summary>
        /// Raised when the SaveAlarmJournal query queued by SaveAlarmJournalIndex completes, after
        /// the journal index register has been written with 0.
        /// </summary>
        public event Handler AlarmJournalSaveOK;
        public event Handler AlarmJournalSaveFail;

        #region [Переменные]
        /// <summary>
        /// Sizes the _alarmJournal slot array filled in Init and caps the chained read. After
        /// record 31 completes the next index would be 32, so AlarmJournalLoadOk is raised instead
        /// of a new query.
        /// </summary>
        public const int ALARMJOURNAL_RECORD_CNT = 32;

        /// <summary>
        /// The message text repeats the limit literally, so a change to TIMELIMIT also needs the
        /// same change in TIMELIMIT_ERROR_MSG to keep the prompt truthful.
        /// </summary>
        public const ulong TIMELIMIT = 3000000;
        public const string TIMELIMIT_ERROR_MSG = "Введите число в диапазоне [0 - 3000000]";

        /// <summary>
        /// журнал аварий
        /// </summary>
        private slot[] _alarmJournal = new slot[ALARMJOURNAL_RECORD_CNT];
        /// <summary>
        /// журнал аварий с индексами
        /// </summary>
        private CAlarmJournal _alarmJournalRecords;
        /// <summary>
        /// Set by RemoveAlarmJournal and tested before the chain queues the next record. It is
        /// cleared only when record 0 completes successfully, so a chain restarted from record 0
        /// runs again after a stop.
        /// </summary>
        private bool _stopAlarmJournal = false;
        
        /// <summary>
        /// сообщения журнала аварий
        /// </summary>
        private Dictionary<ushort, string> _msgDictionary;
        /// <summary>
        /// коды аварий
        /// </summary>
        private Dictionary<byte, string> _codeDictionary;
        /// <summary>
        /// типы аварий
        /// </summary>
        private Dictionary<byte, string> _typeDictionary;

        /// <summary>
        /// Byte image of the page slot. The AlarmJournal* getters index it by byte, so word n of
        /// the record sits at bytes 2n and 2n+1. For example, the code byte at 0x10 and the phase
        /// byte at 0x12 belong to words 8 and 9.
        /// </summary>
        private byte[] _AlarmBuffer;

        // Разделенные слоты

        /// <summary>
        /// главный слот входных сигналов
        /// </summary>
        private slot _inputSignals = new slot(0x1100, 0x1120);
        /// <summary>
        /// главный слот выходных сигналов
        /// </summary>
        private slot _outputSignals = new slot(0x1120, 0x1140);
        /// <summary>
        /// логика выходных сигналов
        /// </summary>
        private slot _outputLogic = new slot(0x1150, 0x1178);

        /// <summary>
        /// Объект Выходные индикаторы
        /// </summary>
        private COutputIndicator _outputIndicator = new COutputIndicator();
        /// <summary>
        /// Основная страница автоматики
        /// </summary>
        private slot _automaticsPageMain = new slot(0x1000, 0x1018);
        /// <summary>
        /// Резервная автоматика
        /// </summary>
        private slot _automaticsPageReserve = new slot(0x1080, 0x1098);

        /// <summary>
        /// Автоматика
        /// </summary>
        private CAutomatics _cautomaticsMain = new CAutomatics();

        /// <summary>
        /// Автоматика
        /// </summary>
        private CAutomatics _cautomaticsReserve = new CAutomatics();

        /// <summary>
        /// Диагностическая информация
        /// </summary>
        private slot _diagnostic = new slot(0x1900, 0x190C);
        /// <summary>
        /// Аналоговые сигналы
        /// </summary>
        private slot _analog = new slot(0x1800, 0x180B);

        /// <summary>
        /// Выходные реле
        /// </summary>
        private COutputRele _outputRele = new COutputRele();
        /// <summary>
        /// Значения текущего журнала аварий
        /// </summary>
        private List<slot> CurrentAlarmJournal = new List<slot>();
        /// <summary>
        /// Журнал аварий
        /// </summary>
        private slot _alarmJournalRead = new slot(_startAlarmJournal, _endAlarmJournal);
        /// <summary>
        /// Запись журнала аварий
        /// </summary>
        private slot _alarmJournalWrite = new slot(_writeAlarmJournal, (ushort) (_writeAlarmJournal + 1));
        /// <summary>
        /// Значения текущего журнала системы
        /// </summary>
        private List<slot> CurrentSystemJournal = new List<slot>();
        /// <summary>
        /// Группа уставок
        /// </summary>
        private slot _constraintGroup = new slot(0x400, 0x401);
        /// <summary>
        /// Внешние защиты основные
        /// </summary>
        private slot _externalDefensesMain = new slot(0x1020, 0x1040);

        /// <summary>
        /// Внешние защиты резервные
        /// </summary>
        private slot _externalDefensesReserve = new slot(0x10A0, 0x10C0);
        /// <summary>
        /// Внешние защиты основные
        /// </summary>
        private CExternalDefenses _cexternalDefensesMain = new CExternalDefenses();
        /// <summary>
        /// Внешние защиты резервные
        /// </summary>
        private CExternalDefenses _cexternalDefensesResereve = new CExternalDefenses();

        /// <summary>
        /// Время
        /// </summary>
        private slot _datetime = new slot(0x200, 0x207);

        private int _systemJournalRec = 0;
        /// <summary>
        /// Page counter for LoadAlarmJournal. It is part of the query name, grows by one when that
        /// page completes, and is reset by SaveAlarmJournalIndex. Example: after two pages complete
        /// it is 2, so the next request is named LoadAlarmJournalRecord2 followed by the device
        /// number.
        /// </summary>
        private int _alarmJournalRec = 0;

        /// <summary>
        /// Токовые основные
        /// </summary>
        private slot _tokDefensesMain = new slot(0x1040,0x1080);
        /// <summary>
        /// Токовые резервные
        /// </summary>
        private slot _tokDefensesReserve = new slot (0x10C0, 0x1100);
        /// <summary>
        /// Токовые основные
        /// </summary>
        private CTokDefenses _ctokDefensesMain = new CTokDefenses();
        /// <summary>
        /// Токовые резервные
        /// </summary>
        private CTokDefenses _ctokDefensesReserve = new CTokDefenses();

        /// <summary>
        /// These memory entities are created only by InitAddr, which only the Modbus constructor
        /// calls. After the parameterless constructor, the RefreshSystemJournal, SystemJournal and
        /// DateAndTime properties return null.
        /// </summary>
        private MemoryEntity<OneWordStruct> _refreshSystemJournal;
        private MemoryEntity<SystemJournalStruct> _systemJournal;
        private MemoryEntity<DateTimeStruct> _dateTime;

        /// <summary>
        /// The value 16 is reused in several roles below. It serves as the relay word offset and
        /// the relay word count within the output-signal slot, as COutputRele.OFFSET, as a byte
        /// index into alarm records, as a word index in CAutomatics, and as the bit count per word
        /// in SetOutputLogicSignals. Changing it changes all of these at once.
        /// </summary>
        public const int INPUT_LOGIC_OFFSET = 0x10;

        /// <summary>
        /// Created and initialised in Init. mb_CompleteExchange hands it every finished query
        /// before any branch of its own runs, so it must exist before the first completion arrives.
        /// </summary>
        private Oscilloscope _oscilloscope;

        #endregion [Переменные]


        #region [Конструкторы]
        /// <summary>
        /// This constructor skips Init and InitAddr. The dictionaries, _alarmJournalRecords, the
        /// record slots in _alarmJournal, the oscilloscope and the memory entities therefore stay
        /// null, and the automatics wrappers keep their own arrays instead of the slot arrays.
        /// GetMessage, GetCode, mb_CompleteExchange and the journal members need the Modbus
        /// constructor.
        /// </summary>
        public MPZ02()
        {
            this.HaveVersion = true;
        }

        /// <summary>
        /// Init runs before MB is assigned, so every object the completion handler touches exists
        /// before the handler is subscribed. InitAddr comes last and hands this device to each
        /// memory entity.
        /// </summary>
        public MPZ02(Modbus mb)
	    {
            Init();
            this.MB = mb;
            this.InitAddr();            
        }
        #endregion [Конструкторы]


        #region [Методы доступа]
        /// <summary>
        /// The date/time entity starts at 0x200, the same address as the _datetime slot, so both
        /// read the same device registers through different objects. The system journal block sits
        /// at 0x2100 and its refresh word at 0x2000.
        /// </summary>
        private void InitAddr()
        {
            this._dateTime = new MemoryEntity<DateTimeStruct>("DateAndTime", this, 0x200);
            this._systemJournal = new MemoryEntity<SystemJournalStruct>("Журнал системы", this, 0x2100);
            this._refreshSystemJournal = new MemoryEntity<OneWordStruct>("Обновление журнала системы", this, 0x2000);
        }

        /// <summary>
        /// mb_CompleteExchange replaces this object when record 0 of a new chain completes. A
        /// reference kept from an earlier read therefore keeps showing the old records, so callers
        /// should read the property again after AlarmJournalLoadOk.
        /// </summary>
        [Browsable(false)]
        public CAlarmJournal AlarmJournal
        {
            get { return this._alarmJournalRecords; }
            set { this._alarmJournalRecords = value; }
        }

        public MemoryEntity<OneWordStruct> RefreshSystemJournal
        {
            get { return this._refreshSystemJournal; }
        }

        public MemoryEntity<SystemJournalStruct> SystemJournal
        {
            get { return this._systemJournal; }
        }

        public MemoryEntity<DateTimeStruct> DateAndTime
        {
            get { return this._dateTime; }
        }
        #endregion [Методы доступа]


        #region [Объявление событий]

        /// <summary>
        /// Программная инициализация порта modbus.
        /// </summary>
        [XmlIgnore]
        [TypeConverter(typeof(RussianExpandableObjectConverter))]
        public override Modbus MB
        {
            get { return mb; }
            // Each assignment adds mb_CompleteExchange to the new object's CompleteExchange, and
            // no handler is removed here. Set this once per Modbus object, because assigning the
            // same one twice delivers every completion twice. A null assignment only clears the
            // field.
            set
            {
                mb = value;
                if (null != mb)
                {
                    mb.CompleteExchange += this.mb_CompleteExchange;
                }
            }
        }

        private void Init()
        {
            this.HaveVersion = true;
            // The journal object keeps this device so that its decoding reads the current TT and
            // TTNP at the moment each record is added.
            this._alarmJournalRecords = new CAlarmJournal(this);
            ushort alarmJournalStart = 0x2800;
            var alarmJournalSize = 20;
            // The last slot starts at 0x2800 + 31 × 0x40 = 0x2FC0 and ends at 0x2FD4. The 32
            // record slots thus span 0x2800..0x2FD4, with a 0x2C-word gap after each 20-word read.
            for (int i = 0; i < ALARMJOURNAL_RECORD_CNT; i++)
            {
                // Records sit 0x40 words apart starting at 0x2800, and each slot reads 20 words.
                // Example: record 2 is read from 0x2880 to 0x2894.
                this._alarmJournal[i] = new slot(alarmJournalStart, (ushort)(alarmJournalStart + alarmJournalSize));
                alarmJournalStart += 0x40;
            }
            // The automatics wrappers edit their slots in place (CAutomatics.SetBuffer), also before any read.
            this._cautomaticsMain.SetBuffer(this._automaticsPageMain.Value);
            this._cautomaticsReserve.SetBuffer(this._automaticsPageReserve.Value);
            this._oscilloscope = new Oscilloscope(this);
            this._oscilloscope.Initialize();

            // CAlarmJournal builds its own copies of these three tables with the same entries. The
            // page getters here decode with these ones and the chained reader with its own, so an
            // added code must go into both.
            _msgDictionary = new Dictionary<ushort, string>(6);
            _codeDictionary = new Dictionary<byte, string>(19);
            _typeDictionary = new Dictionary<byte, string>(9);

            _msgDictionary.Add(0, "Журнал пуст");
            _msgDictionary.Add(1, "Сигнализация");
            _msgDictionary.Add(2, "Отключение");
            _msgDictionary.Add(3, "Блокировка");
            _msgDictionary.Add(4, "Неуспешное АПВ");
            // Several raw bytes map to the same text; GetMessage looks them up directly by byte
            // value.
            _msgDictionary.Add(118, "Журнал пуст"); //m
            _msgDictionary.Add(147, "Журнал пуст"); //C0
            _msgDictionary.Add(255, "Нет сообщения"); //FF
            _msgDictionary.Add(84, "Нет сообщения"); //54

            // Codes 1..8 are the external defenses. Codes 9..0x10 are the current stages, in the
            // same order as the names CTokDefenses.SetBuffer assigns. Codes 0x11 and 0x12 are the
            // two automatics functions. Code 0 has no entry, so GetCode returns an empty string
            // for it.
            _codeDictionary.Add(0x01, "ВЗ-1");
            _codeDictionary.Add(0x02, "ВЗ-2");
            _codeDictionary.Add(0x03, "ВЗ-3");
            _codeDictionary.Add(0x04, "ВЗ-4");
            _codeDictionary.Add(0x05, "ВЗ-5");
            _codeDictionary.Add(0x06, "ВЗ-6");
            _codeDictionary.Add(0x07, "ВЗ-7");
            _codeDictionary.Add(0x08, "ВЗ-8");
            _codeDictionary.Add(0x09, "I>");
            _codeDictionary.Add(0x0A, "I>>");
            _codeDictionary.Add(0x0B, "I>>>");
            _codeDictionary.Add(0x0C, "I>>>>");
            _codeDictionary.Add(0x0D, "I0>");
            _codeDictionary.Add(0x0E, "I0>>");
            _codeDictionary.Add(0x0F, "I2>");
            _codeDictionary.Add(0x10, "I2>>");
            _codeDictionary.Add(0x11, "АЧР");
            _codeDictionary.Add(0x12, "АВР");

            // Type bytes 0..8 name the quantity stored in the record's value word. Any other byte
            // makes GetTypeValue return an empty string instead of a label.
            _typeDictionary.Add(0x00, "ВЗ");
            _typeDictionary.Add(0x01, "Ig");
            _typeDictionary.Add(0x02, "Io");
            _typeDictionary.Add(0x03, "Ia");
            _typeDictionary.Add(0x04, "Ib");
            _typeDictionary.Add(0x05, "Ic");
            _typeDictionary.Add(0x06, "I0");
            _typeDictionary.Add(0x07, "I1");
            _typeDictionary.Add(0x08, "I2");
        }
        #endregion [Объявление событий]


        #region [Запись расшифровки записи]
        /// <summary>
        /// The byte widens to the dictionary's ushort key. Example: 2 returns "Отключение", while
        /// 5, having no entry, returns the text stored for 0.
        /// </summary>
        public string GetMessage(byte b)
        {
            try
            {
                return this._msgDictionary[b];
            }
            catch (KeyNotFoundException)
            {
                // Unknown message bytes fall back to entry 0, so they show as an empty journal.
                return this._msgDictionary[0];
            }
        }

        public string GetCode(byte codeByte, byte phaseByte)
        {
            // Bit 7 of the code byte selects the reserve setting group; the low 7 bits index
            // _codeDictionary. Example: 0x89 becomes "I> резерв.".
            string state = ((codeByte & 0x80) == 0) ? "основная" : "резерв.";
            string phase = "";
            // Phase flags: bit 3 "_", bits 0..2 phases A, B, C. Each absent flag leaves a space,
            // so the column width stays 4.
            phase += (phaseByte & 8) == 0 ? " " : "_";
            // Example: phase byte 0x05 gives " A C". With code byte 0x09, the whole result is "I>
            // основная  A C", with two spaces because the bit-3 position is blank.
            phase += (phaseByte & 1) == 0 ? " " : "A";
            phase += (phaseByte & 2) == 0 ? " " : "B";
            phase += (phaseByte & 4) == 0 ? " " : "C";            

            byte codeVal = (byte)(codeByte & 0x7F);
            // Only the low 7 bits take part in the lookup. A code byte of 0x80, the reserve flag
            // alone, finds no entry, so the whole result is an empty string, phase text included.
            try
            {
                return String.Format("{0} {1} {2}", this._codeDictionary[codeVal], state, phase);
            }
            catch (KeyNotFoundException)
            {
                return "";
            }
        }

        /// <summary>
        /// Example: type byte 3 with a value word that GetI scales to 12.5 yields "Ia = 12.50". The
        /// F2 format always prints two decimals, using the current culture's decimal separator.
        /// </summary>
        public string GetTypeValue(ushort damageWord, byte typeByte)
        {
            // Fault currents are scaled by TT, so they need the input signals loaded; with TT at 0
            // the result depends on Measuring.GetI.
            double val = Measuring.GetI(damageWord, this.TT, true);
            try
            {
                return String.Format("{0} = {1:F2}", this._typeDictionary[typeByte], val);
            }
            catch (KeyNotFoundException)
            {
                return "";
            }
        }
        /// <summary>
        /// Pads only strings shorter than two characters. "7" becomes "07", an empty string becomes
        /// "0", and "123" is returned unchanged.
        /// </summary>
        public string ConvertTime(string startTime)
        {
            string endTime = startTime;
            if (startTime.Length < 2)
            {
                endTime = "0" + startTime;
            }
            return endTime;
        }

        /// <summary>
        /// Counts the pages completed since the last SaveAlarmJournalIndex, because it returns the
        /// same counter that names the next page query.
        /// </summary>
        public int AlarmJournalPageIndex
        {
            get { return this._alarmJournalRec; }
        }

        public string AlarmJournalRecTime
        {
            get
            {
                string val = "FAIL";
                // A record whose time words 1..7 are all zero is shown as "FAIL". Word 3 is
                // printed first and word 1 third, giving day-month-year order if words 1..3 are
                // year, month, day.
                int all = this._alarmJournalRead.Value[1] + this._alarmJournalRead.Value[2] + this._alarmJournalRead.Value[3]
                    + this._alarmJournalRead.Value[4] + this._alarmJournalRead.Value[5] + this._alarmJournalRead.Value[6]
                    + this._alarmJournalRead.Value[7];
                if (all != 0)
                {
                    // Each word prints as a decimal number padded by ConvertTime, so a word
                    // holding 5 shows as "05". The last field, word 7, appears after the dot.
                    val = String.Format("{0}-{1}-{2},{3}:{4}:{5}.{6}",
                        ConvertTime(this._alarmJournalRead.Value[3].ToString()),
                        ConvertTime(this._alarmJournalRead.Value[2].ToString()),
                        ConvertTime(this._alarmJournalRead.Value[1].ToString()),
                        ConvertTime(this._alarmJournalRead.Value[4].ToString()),
                        ConvertTime(this._alarmJournalRead.Value[5].ToString()),
                        ConvertTime(this._alarmJournalRead.Value[6].ToString()),
                        ConvertTime(this._alarmJournalRead.Value[7].ToString()));
                }
                // _AlarmBuffer is refreshed only as a side effect of reading AlarmJournalRecTime.
                // The MSG/CODE/current getters below throw on null, or show stale data, unless
                // this getter is read first.
                this._AlarmBuffer = Common.TOBYTES(this._alarmJournalRead.Value, false);
                return val;
            }
        }

        /// <summary>
        /// Byte 0 of the record is the message code. Codes that are not in the table show the text
        /// for 0 through GetMessage.
        /// </summary>
        public string AlarmJournalMSG
        {
            get
            {
                return this.GetMessage(this._AlarmBuffer[0x00]);
            }
        }

        public string AlarmJournalCODE
        {
            // INPUT_LOGIC_OFFSET is 0x10 here and is used only as a byte index into the record.
            // The code byte is at 0x10 and the phase byte at 0x12.
            get { return this.GetCode(this._AlarmBuffer[INPUT_LOGIC_OFFSET], this._AlarmBuffer[0x12]); }
        }

        public string AlarmJournalTYPE_VALUE
        {
            // TOWORD takes the high byte first: bytes 0x15:0x14 form the value word.
            get { return this.GetTypeValue(Common.TOWORD(this._AlarmBuffer[0x15], this._AlarmBuffer[0x14]), this._AlarmBuffer[0x13]); }
        }

        /// <summary>
        /// Phase currents here, and I0, I1 and I2 below, scale with TT and pass true to GetI, while
        /// Io and Ig scale with TTNP and pass false. The eight current words occupy bytes
        /// 0x16..0x25. CAlarmJournal.CreateMessage repeats the same offsets and pairing for chained
        /// records, so any change must be made in both places.
        /// </summary>
        public string AlarmJournalIA
        {
            get
            {
                ushort A = Common.TOWORD(this._AlarmBuffer[0x17], this._AlarmBuffer[0x16]);
                double val = Measuring.GetI(A, this.TT, true);
                return String.Format("{0:F2}", val);
            }
        }

        public string AlarmJournalIB
        {
            get
            {
                ushort B = Common.TOWORD(this._AlarmBuffer[0x19], this._AlarmBuffer[0x18]);
                double val = Measuring.GetI(B, this.TT, true);
                return String.Format("{0:F2}", val);
            }
        }

        public string AlarmJournalIC
        {
            get
            {
                ushort C = Common.TOWORD(this._AlarmBuffer[0x1B], this._AlarmBuffer[0x1A]);
                double val = Measuring.GetI(C, this.TT, true);
                return String.Format("{0:F2}", val);
            }
        }
        
            public string AlarmJournalIo
            {
                get
                {
                    ushort Io = Common.TOWORD(this._AlarmBuffer[0x1D], this._AlarmBuffer[0x1C]);
                    double val = Measuring.GetI(Io, this.TTNP, false);
                    return String.Format("{0:F2}", val);
                }
            }

            public string AlarmJournalIG
            {
                get
                {
                    ushort Iq = Common.TOWORD(this._AlarmBuffer[0x1F], this._AlarmBuffer[0x1E]);
                    double val = Measuring.GetI(Iq, this.TTNP, false);
                    return String.Format("{0:F2}", val);
                }
            }

            public string AlarmJournalI0
            {
                get
                {
                    // ALARMJOURNAL_RECORD_CNT (32 = 0x20) is used as the low-byte index of I0,
                    // next to 0x21.
                    ushort I0 = Common.TOWORD(this._AlarmBuffer[0x21], this._AlarmBuffer[ALARMJOURNAL_RECORD_CNT]);
                    double val = Measuring.GetI(I0, this.TT, true);
                    return String.Format("{0:F2}", val);
                }
            }

            public string AlarmJournalI1
            {
                get
                {
                    ushort I1 = Common.TOWORD(this._AlarmBuffer[0x23], this._AlarmBuffer[0x22]);
                    double val = Measuring.GetI(I1, this.TT, true);
                    return String.Format("{0:F2}", val);
                }
            }

            public string AlarmJournalI2
            {
                get
                {
                    ushort I2 = Common.TOWORD(this._AlarmBuffer[0x25], this._AlarmBuffer[0x24]);
                    double val = Measuring.GetI(I2, this.TT, true);
                    return String.Format("{0:F2}", val);
                }
            }

            /// <summary>
            /// BitArray numbers the byte's least significant bit as index 0. BitsToString renders
            /// the 8 flags of byte 0x26 here, and AlarmJournalInSignals2 does the same for byte
            /// 0x27.
            /// </summary>
            public string AlarmJournalInSignals1
            {
                get
                {
                    byte[] ddd = { this._AlarmBuffer[0x26] };
                    BitArray srr = new BitArray(ddd);
                    return Common.BitsToString(srr);
                }
            }

            public string AlarmJournalInSignals2
            {
                get
                {
                    byte[] ddd = { this._AlarmBuffer[0x27] };
                    BitArray srr = new BitArray(ddd);
                    return Common.BitsToString(srr);
                }
            }
        #endregion [Запись расшифровки записи]


        #region Вход. Группа сигналов

        #region [Загрузка входных сигналов]
        /// <summary>
        /// Загружает входные сигналы
        /// </summary>
        public void LoadInputSignals()
        {
            // Completion goes to the LoadInputSignals branch of mb_CompleteExchange. That branch
            // passes _inputSignals by reference to Raise together with InputSignalsLoadOK and
            // InputSignalsLoadFail.
            this.LoadSlot(DeviceNumber, this._inputSignals, "LoadInputSignals" + DeviceNumber, this);
        }

        /// <summary>
        /// Reads the same slot under a different query name, so its completion raises
        /// AlarmJournalInputSignalsLoadOK or Fail instead of the InputSignals pair. Both names
        /// deliver into the same _inputSignals slot.
        /// </summary>
        public void AlarmJournallLoadInputSignals()
        {
            this.LoadSlot(DeviceNumber, this._inputSignals, "AlarmJournalLoadInputSignals" + DeviceNumber, this);
        }

        /// <summary>
        /// Сохраняет входные сигналы
        /// </summary>
        public void SaveInputSignals()
        {
            // Writes the whole slot from 0x1100 in one query: every property in this region and
            // the input logic words 0x10..0x1F. Edits made through SetInputLogicSignals are
            // already in the slot and need no copy step.
            this.SaveSlot(DeviceNumber, this._inputSignals, "SaveInputSignals" + DeviceNumber, this);
        }


        #endregion


        #region [Свойства]

        /// <summary>
        /// TT is word 0 of the input slot and TTNP is word 1. The analog properties, the
        /// alarm-journal getters and CAlarmJournal all pass these words to Measuring.GetI, so their
        /// currents depend on the input slot having been loaded.
        /// </summary>
        [XmlElement("ТТ")]
        [DisplayName("ТТ")]
        [Description("Первичный ток трансформатора")]
        [Category("Параметры тока и напряжений")]
        public ushort TT
        {
            get { return this._inputSignals.Value[0x0]; }
            // Writing TT changes the slot at once, so every current shown from analog or alarm
            // data is rescaled on its next read, before anything is saved to the device.
            set { this._inputSignals.Value[0x0] = value; }
        }

        [XmlElement("ТТНП")]
        [DisplayName("ТТНП")]
        [Description("Первичный ток трансформатора нулевой последовательности")]
        [Category("Параметры тока и напряжений")]
        public ushort TTNP
        {
            get { return this._inputSignals.Value[0x1]; }
            set { this._inputSignals.Value[0x1] = value; }
        }

        [XmlElement("Максимальный_ток")]
        [DisplayName("Максимальный ток")]
        [Description("Максимальный ток нагрузки")]
        [Category("Параметры тока и напряжений")]
        public double MaxTok
        {
            // MaxTok is stored as a scaled word using K_4000. The setter and getter must use the
            // same coefficient for a value to round-trip.
            get { return Measuring.GetConstraint(this._inputSignals.Value[0x03], ConstraintKoefficient.K_4000); }
            set { this._inputSignals.Value[0x03] = Measuring.SetConstraint(value, ConstraintKoefficient.K_4000); }
        }

        [XmlElement("Номер_входа_ускорения")]
        [DisplayName("Номер входа ускорения")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string SpeedupNumber
        {
            get
            {
                ushort value = this._inputSignals.Value[0x04];
                // Out-of-range stored indexes are clamped to the last list entry, so the grid
                // never indexes past the list. The setter stores IndexOf, which is 0xFFFF (cast
                // from -1) for an unknown string.
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._inputSignals.Value[0x04] = (ushort)Strings.Logic.IndexOf(value); }
        }

        [XmlElement("Ускорение_по_включению")]
        [DisplayName("Ускорение по включению")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(ForbiddenTypeConverter))]
        public string SpeedupOn
        {
            // Uses the same clamping as SpeedupNumber, but against Strings.Forbidden. An
            // out-of-range stored word shows the last entry of that list rather than throwing.
            get
            {
                ushort value = this._inputSignals.Value[0x05];
                if (value >= Strings.Forbidden.Count)
                {
                    value = (ushort) (Strings.Forbidden.Count - 1);
                }
                return Strings.Forbidden[value];
            }
            set
            {
                this._inputSignals.Value[0x05] = (ushort) Strings.Forbidden.IndexOf(value);
            }
        }

        /// <summary>
        /// Word 6 is converted by Measuring.GetTime on read and Measuring.SetTime on write. Every
        /// time setting in this file uses the same pair, so all time fields share one encoding.
        /// </summary>
        [XmlElement("Длительность_ускорения")]
        [DisplayName("Длительность ускорения")]
        [Description("Длительность ускорения режима, мс")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(ForbiddenTypeConverter))]
        public ulong SpeedupTime
        {
            get { return Measuring.GetTime(this._inputSignals.Value[0x06]); }
            set { this._inputSignals.Value[0x06] = Measuring.SetTime(value); }
        }

        /// <summary>
        /// Words 0x07 to 0x0D each hold one Strings.Logic index. Each is read with the same clamp
        /// as SpeedupNumber and written as a whole word from IndexOf.
        /// </summary>
        [XmlElement("Блокировка_СДТУ")]
        [DisplayName("Блокировка_СДТУ")]
        [Description("Номер входа ключа включить")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof (LogicTypeConverter))]
        public string BlockStdu
        {
            get
            {
                ushort value = this._inputSignals.Value[0x07];
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set
            {
                this._inputSignals.Value[0x07] = (ushort)Strings.Logic.IndexOf(value);
            }
        }
        
        [XmlElement("Ключ_выключить")]
        [DisplayName("Ключ выключить")]
        [Description("Номер входа ключа включить")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string KeyOff
        {
            get
            {
                ushort value = this._inputSignals.Value[0x08];
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._inputSignals.Value[0x08] = (ushort)Strings.Logic.IndexOf(value); }
        }

        [XmlElement("Ключ_включить")]
        [DisplayName("Ключ включить")]
        [Description("Номер входа ключа включить")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string KeyOn
        {
            get
            {
                ushort value = this._inputSignals.Value[0x09];
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._inputSignals.Value[0x09] = (ushort)Strings.Logic.IndexOf(value); }
        }

        [XmlElement("Внешние_выключить")]
        [DisplayName("Внешние выключить")]
        [Description("Номер входа внешние выключить")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string ExternalOff
        {
            get
            {
                ushort value = this._inputSignals.Value[0x0A];
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._inputSignals.Value[0x0A] = (ushort)Strings.Logic.IndexOf(value); }
        }

        [XmlElement("Внешние_включить")]
        [DisplayName("Внешние включить")]
        [Description("Номер входа внешние выключить")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string ExternalOn
        {
            get
            {
                ushort value = this._inputSignals.Value[0x0B];
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._inputSignals.Value[0x0B] = (ushort)Strings.Logic.IndexOf(value); }
        }

        [XmlElement("Переключение_уставок")]
        [DisplayName("Переключение уставок")]
        [Description("Внешний сигнал группы уставок")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string ConstraintGroup
        {
            get
            {
                ushort value = this._inputSignals.Value[0x0C];
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._inputSignals.Value[0x0C] = (ushort)Strings.Logic.IndexOf(value); }
        }

        [XmlElement("Сброс_индикации")]
        [DisplayName("Сброс индикации")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string IndicationReset
        {
            get
            {
                ushort value = this._inputSignals.Value[0x0D];
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._inputSignals.Value[0x0D] = (ushort)Strings.Logic.IndexOf(value); }
        }

        [XmlElement("Сигнал_от_кнопок")]
        [DisplayName("Сигнал от кнопок")]
        [Category("Входные сигналы")]
        [Description("Управляющий сигнал от кнопок")]
        [TypeConverter(typeof(ForbiddenTypeConverter))]
        public string ManageSignalButton
        {
            // Bit 0 set means the second Forbidden entry. The key and external bits below use the
            // Control list in reverse: set means entry 0.
            get { return Common.GetBit(this._inputSignals.Value[0x0F], 0) ? Strings.Forbidden[1] : Strings.Forbidden[0]; }
            set
            {
                // Any string other than Forbidden[0] sets bit 0, including text that belongs to
                // neither list.
                bool bit = (value == Strings.Forbidden[0] ? false : true);
                this._inputSignals.Value[0x0F] = Common.SetBit(this._inputSignals.Value[0x0F], 0, bit);
            }
        }

        [XmlElement("Сигнал_от_ключа")]
        [DisplayName("Сигнал от ключа")]
        [Category("Входные сигналы")]
        [Description("Управляющий сигнал от ключа")]
        [TypeConverter(typeof(ControlTypeConverter))]
        public string ManageSignalKey
        {
            get { return Common.GetBit(this._inputSignals.Value[0x0F], 1) ? Strings.Control[0] : Strings.Control[1]; }
            set
            {
                // Only Control[0] sets bit 1; every other string, unknown ones included, clears
                // it. The getter maps a set bit back to Control[0], so a value picked from the
                // list round-trips.
                bool bit = (value == Strings.Control[0] ? true : false);
                this._inputSignals.Value[0x0F] = Common.SetBit(this._inputSignals.Value[0x0F], 1, bit);
            }
        }

        [XmlElement("Сигнал_от_внешнего")]
        [DisplayName("Сигнал от внешнего")]
        [Category("Входные сигналы")]
        [Description("Управляющий сигнал от внешнего устройства")]
        [TypeConverter(typeof(ControlTypeConverter))]
        public string ManageSignalExternal
        {
            get { return Common.GetBit(this._inputSignals.Value[0x0F], 2) ? Strings.Control[0] : Strings.Control[1]; }
            set
            {
                bool bit = (value == Strings.Control[0] ? true : false);
                this._inputSignals.Value[0x0F] = Common.SetBit(this._inputSignals.Value[0x0F], 2, bit);
            }
        }

        [XmlElement("Сигнал_от_СДТУ")]
        [DisplayName("Сигнал от СДТУ")]
        [Category("Входные сигналы")]
        [Description("Управляющий сигнал от СДТУ")]
        [TypeConverter(typeof(ForbiddenTypeConverter))]
        public string ManageSignalSDTU
        {
            get { return Common.GetBit(this._inputSignals.Value[0x0F], 3) ? Strings.Forbidden[1] : Strings.Forbidden[0]; }
            set
            {
                // As with ManageSignalButton, bit 3 is set for anything except Forbidden[0].
                bool bit = (value == Strings.Forbidden[0] ? false : true);
                this._inputSignals.Value[0x0F] = Common.SetBit(this._inputSignals.Value[0x0F], 3, bit);
            }
        }


        #region Входные логические сигналы



        /// <summary>
        /// The BitArray views in this region are rebuilt from _diagnostic on every read, so
        /// changing a returned array changes nothing in the device data. They show fresh values
        /// only after LoadDiagnostic or the cyclic load completes.
        /// </summary>
        [XmlIgnore]
        [DisplayName("Управляющие сигналы")]
        [Description("Управляющие сигналы СДТУ")]
        [Category("Дискретные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray ManageSignals
        {
            get
            {
                BitArray signs = new BitArray(7);
                int c = 0;
                // Builds 7 flags from bits 1..8 of diagnostic word 0, skipping bit 4. Bits read:
                // 1,2,3,5,6,7,8.
                for (int i = 1; i < 9; i++)
                {
                    if (4 == i)
                    {
                        i++;
                    }
                    signs[c++] = Common.GetBit(this._diagnostic.Value[0x00], i);
                }
                return signs;
            }
        }

        [XmlIgnore]
        [DisplayName("Индикаторы")]
        [Category("Дискретные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray Indicators
        {
            get
            {
                // Bits 4 and 5 of the indicator byte are inverted in the diagnostic word, so they
                // are flipped here to show lit as true.
                BitArray signs = new BitArray(new[] {Common.LOBYTE(this._diagnostic.Value[0x06])});
                signs[4] = !signs[4];
                signs[5] = !signs[5];
                return signs;
            }
        }

        [XmlIgnore]
        [DisplayName("Входные сигналы")]
        [Category("Дискретные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray InputSignals
        {
            // Sixteen input bits span two words: the high byte of word 8, then the low byte of
            // word 9. Limit signals continue from the high byte of word 9.
            get { return new BitArray(new[] { Common.HIBYTE(this._diagnostic.Value[0x08]), Common.LOBYTE(this._diagnostic.Value[0x09]) }); }
        }

        /// <summary>
        /// Diagnostic word 6 is split: its low byte feeds Indicators, and its high byte gives these
        /// eight relay flags.
        /// </summary>
        [XmlIgnore]
        [DisplayName("Реле")]
        [Category("Дискретные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray Rele
        {
            get { return new BitArray(new[] { Common.HIBYTE(this._diagnostic.Value[0x06]) }); } 
        }

        /// <summary>
        /// Word 0x0B is split the same way: the high byte gives output signals, and the low byte
        /// feeds AutomaticSignals.
        /// </summary>
        [XmlIgnore]
        [DisplayName("Выходные сигналы")]
        [Category("Дискретные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray OutputSignals
        {
            get { return new BitArray(new[] { Common.HIBYTE(this._diagnostic.Value[0x0B]) }); }
        }

        /// <summary>
        /// Limit signals take the high byte of word 9 and the low byte of word 0x0A, 16 flags in
        /// all. The high byte of word 0x0A feeds ExternalSignals.
        /// </summary>
        [XmlIgnore]
        [DisplayName("Сигналы пределов")]
        [Category("Дискретные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray LimitSignals
        {
            get { return new BitArray(new[] { Common.HIBYTE(this._diagnostic.Value[0x09]), Common.LOBYTE(this._diagnostic.Value[0x0A]) }); }
        }

        /// <summary>
        /// The low byte of word 4 gives the fault state. Its high byte and the low byte of word 5
        /// form the 16 fault signals below.
        /// </summary>
        [XmlIgnore]
        [DisplayName("Состояние неисправности")]
        [Category("Дискретные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray FaultState
        {
            get
            {
                return new BitArray(new[] { Common.LOBYTE(this._diagnostic.Value[0x04]) });
            }
        }

        [XmlIgnore]
        [DisplayName("Сигналы неисправности")]
        [Category("Дискретные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray FaultSignals
        {
            get
            {
                return new BitArray(new[] { Common.HIBYTE(this._diagnostic.Value[0x04]), Common.LOBYTE(this._diagnostic.Value[0x05]) });
            }
        }

        /// <summary>
        /// With ExternalSignals and AutomaticSignals, the getters in this region read diagnostic
        /// words 0x00, 0x04..0x06 and 0x08..0x0B.
        /// </summary>
        [XmlIgnore]
        [DisplayName("Сигналы ВЗ")]
        [Category("Cигналы внешних защит")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray ExternalSignals
        {
            get
            {
                return new BitArray(new[] { Common.HIBYTE(this._diagnostic.Value[0x0A]) });
            }
        }

        [XmlIgnore]
        [DisplayName("Сигналы автоматики")]
        [Category("Cигналы внешних защит")]
        [TypeConverter(typeof(RussianObjectConverter)),
            Editor(typeof(LedEditor), typeof(UITypeEditor))]
        public BitArray AutomaticSignals
        {
            get
            {
                return new BitArray(new[] { Common.LOBYTE(this._diagnostic.Value[0x0B]) });
            }
        }

        /// <summary>
        /// The setter is empty. This element is written to XML for viewing only, and loading a file
        /// never restores it; settings files carry the raw slot instead.
        /// </summary>
        [XmlElement("Входные_логические_сигналы")]
        public InputLogicSignalDataTransfer InputLogicSignalStruct
        {
            // Channels 0..3 serialise as И1..И4 and channels 4..7 as ИЛИ1..ИЛИ4. Each entry is the
            // enum name of one of the 16 states returned by GetInputLogicSignals.
            get
            {
                // A fresh transfer object is built on every read, so serialising twice never
                // accumulates entries.
                InputLogicSignalDataTransfer values = new InputLogicSignalDataTransfer();
                values.And1Signal.FillValues(this.GetInputLogicSignals(0));
                values.And2Signal.FillValues(this.GetInputLogicSignals(1));
                values.And3Signal.FillValues(this.GetInputLogicSignals(2));
                values.And4Signal.FillValues(this.GetInputLogicSignals(3));
                values.Or1Signal.FillValues(this.GetInputLogicSignals(4));
                values.Or2Signal.FillValues(this.GetInputLogicSignals(5));
                values.Or3Signal.FillValues(this.GetInputLogicSignals(6));
                values.Or4Signal.FillValues(this.GetInputLogicSignals(7));
                return values;
            }
            set { }
        }

        public LogicState[] GetInputLogicSignals(int channel)
        {
            // The range check runs before any slot access, so only words 0x10..0x1F of the input
            // slot can be reached. A channel of 8 would have meant words 0x20 and 0x21.
            if (channel < 0 || channel > 7)
                throw new ArgumentOutOfRangeException("Channel");
            // Each channel uses two consecutive words starting at 0x10, two per channel. Example:
            // channel 3 uses words 0x16 and 0x17.
            LogicState[] retval = new LogicState[0x10];
            // The first word fills entries 0..7 and the second word fills entries 8..15. Both
            // calls write into the same fresh array, so no state from an earlier call carries
            // over.
            SetLogicStates(this._inputSignals.Value[0x10 + channel * 0x02], true, ref retval);
            SetLogicStates(this._inputSignals.Value[0x10 + channel * 0x02 + 0x01], false, ref retval);
            return retval;
        }

        /// <summary>
        /// Both words are rebuilt from zero, so the result does not depend on what the slot held
        /// before. A state other than Да or Инверс leaves both of its bits clear. Example: Да at
        /// index 0 and Инверс at index 9 give loWord 0x0001 and hiWord 0x0202.
        /// </summary>
        public void SetInputLogicSignals(int channel, LogicState[] logicSignals)
        {
            if (channel < 0 || channel > 7)
                throw new ArgumentOutOfRangeException("Channel");
            ushort loWord = 0;
            ushort hiWord = 0;
            // Encoding per word: the low byte marks a used input, and the high byte additionally
            // marks inversion. Example: input 2 inverted in the first word gives 0x0404; "Да"
            // alone gives 0x0004.
            for (int i = 0; i < logicSignals.Length; i++)
            {
                // Entries 0..7 fill the first word. The else branch handles entries from 8 on,
                // whose used-bit goes to bit i-8 of the second word.
                if (i < 8)
                {
                    if (LogicState.Да == logicSignals[i])
                    {
                        loWord += (ushort) Math.Pow(2, i);
                    }
                    if (LogicState.Инверс == logicSignals[i])
                    {
                        loWord += (ushort) Math.Pow(2, i);
                        loWord += (ushort) Math.Pow(2, i + 8);
                    }
                }
                else
                {
                    if (LogicState.Да == logicSignals[i])
                    {
                        hiWord += (ushort) Math.Pow(2, i - 8);
                    }
                    if (LogicState.Инверс == logicSignals[i])
                    {
                        hiWord += (ushort) Math.Pow(2, i - 8);
                        // For i ≥ 8 this adds 2^i, not 2^(i-8+8). Example: i = 9 adds 0x0200,
                        // which is the same value, so the inversion bit still lands in the high
                        // byte of hiWord.
                        hiWord += (ushort) Math.Pow(2, i);
                    }
                }
            }
            // Only this channel's two words change. Nothing reaches the device until
            // SaveInputSignals writes the whole slot.
            this._inputSignals.Value[0x10 + channel * 0x02] = loWord;
            this._inputSignals.Value[0x10 + channel * 0x02 + 0x01] = hiWord;
        }

        /// <summary>
        /// begin and end choose entries 0..7 for the first word and 8..15 for the second. deg
        /// converts the entry index back to a bit position 0..7 within the word's bytes. Example:
        /// entry 11 tests bit 3 of both bytes of the second word.
        /// </summary>
        private static void SetLogicStates(ushort value, bool firstWord, ref LogicState[] logicArray)
        {
            byte lowByte = Common.LOBYTE(value);
            byte hiByte = Common.HIBYTE(value);
            byte begin = (byte)(firstWord ? 0 : 0x08);
            byte end = (byte)(firstWord ? 0x08 : 0x10);
            for (int i = begin; i < end; i++)
            {
                byte deg = (byte)(firstWord ? i : i - 0x08);
                // Entries start as default(LogicState). A bit is only ever promoted to "Да", and
                // then to "Инверс" when its high-byte twin is also set. A high bit without a low
                // bit is ignored.
                logicArray[i] = ((lowByte & (byte)Math.Pow(2, deg)) == 0) ? logicArray[i] : LogicState.Да;
                logicArray[i] = (IsLogicEquals(hiByte, deg) && (logicArray[i] == LogicState.Да)) ? LogicState.Инверс : logicArray[i];
            }
        }

        /// <summary>
        /// Tests one bit of the high byte. Example: pow 2 with hiByte 0x06 gives 4 == (0x06 &amp;
        /// 4), which is true.
        /// </summary>
        private static bool IsLogicEquals(byte hiByte, int pow)
        {
            return (byte)Math.Pow(2, pow) == (hiByte & (byte)Math.Pow(2, pow));
        }

        /// <summary>
        /// Lists, for each of the 8 output channels, the signal names whose bit is set. Like the
        /// other XML-only views, its setter ignores input.
        /// </summary>
        public string[][] VlsXml
        {
            get
            {
                List<bool[]> allVls = new List<bool[]>();
                // Each channel's BitArray has Strings.Output.Count entries, so the bool arrays
                // built here are that long.
                for (int channel = 0; channel < 8; channel++)
                {
                    BitArray bits = this.GetOutputLogicSignals(channel);
                    allVls.Add(bits.Cast<bool>().ToArray());
                }
                // The lambda indexes allVls[i] by j over Strings.OutputSignals. That list must not
                // be longer than the bit array returned for a channel.
                string[][] result = new string[8][];
                for (int i = 0; i < 8; i++)
                {
                    // ToArray runs the filter inside this iteration, so the lambda sees the
                    // current i even though a for-loop variable is shared across iterations.
                    result[i] = Strings.OutputSignals.Where((signal, j) => allVls[i][j]).ToArray();
                }
                return result;
            }
            set { }
        }

        #endregion

        #endregion



        #endregion
        #region Выход. Группа сигналов
        //Выходные сигналы
        #region [ Загрузка Выходных сигналов]
        /// <summary>
        /// Загрузка выходных сигналов
        /// </summary>
        public void LoadOutputSignals()
        {
            // The logic slot is queued first and is only copied into _outputLogic on completion.
            // Relay and indicator objects are rebuilt, and OutputSignalsLoadOK/Fail raised, only
            // when "LoadOutputSignals" completes, which is after the logic query has been queued.
            this.LoadSlot(DeviceNumber, this._outputLogic, "LoadOutputLogic" + DeviceNumber, this);
            this.LoadSlot(DeviceNumber, this._outputSignals, "LoadOutputSignals" + DeviceNumber, this);
        }
        /// <summary>
        /// Сохранение выходных сигналов
        /// </summary>
        public void SaveOutputSignals()
        {
            // Packs the relay and indicator collections back into the output-signal slot before
            // saving, so edits made through OutputRele and OutputIndicator reach the device.
            // Relays occupy words 0x10..0x1F and indicators words 0x08..0x0F; the two ranges do
            // not overlap.
            Array.ConstrainedCopy(this.OutputRele.ToUshort(), 0, this._outputSignals.Value, INPUT_LOGIC_OFFSET, INPUT_LOGIC_OFFSET);
            Array.ConstrainedCopy(this.OutputIndicator.ToUshort(), 0, this._outputSignals.Value, 0x08, 0x08);
            // The signal slot is queued before the logic slot. Only "SaveOutputSignals" raises
            // OutputSignalsSaveOK/Fail in mb_CompleteExchange, so the result of the logic write is
            // not reported.
            this.SaveSlot(DeviceNumber, this._outputSignals, "SaveOutputSignals" + DeviceNumber, this);
            this.SaveSlot(DeviceNumber, this._outputLogic, "SaveOutputLogicSignals" + DeviceNumber, this);
        }

        /// <summary>
        /// DispepairReleConfiguration and DispepairSignal are two views of output word 0. The
        /// getters show only its low byte, while the setters replace the whole word with
        /// BitsToUshort of the assigned array.
        /// </summary>
        [XmlIgnore]
        [DisplayName("Реле неисправности конфигурация")]
        [Category("Выходные сигналы")]
        [TypeConverter(typeof(RussianObjectConverter))]
        [Editor(typeof(BitsEditor), typeof(UITypeEditor))]
        public BitArray DispepairReleConfiguration
        {
            get { return new BitArray(new[] {Common.LOBYTE(this._outputSignals.Value[0x00])});}
            set { this._outputSignals.Value[0x00] = Common.BitsToUshort(value); }
        }
        /// <summary>
        /// Output words 0x01..0x07 hold the fault-relay duration, the four logic inputs from
        /// SwitcherOff to SwitcherBlock, then SwitcherTime and SwitcherImpulse. Words 0x08..0x0F
        /// belong to the indicators and words 0x10..0x1F to the relays.
        /// </summary>
        [XmlElement("Реле_неисправности_длительность")]
        [DisplayName("Реле неисправности - длительность")]
        [Category("Входные сигналы")]
        public ulong DispepairReleDuration
        {
            get { return Measuring.GetTime(this._outputSignals.Value[0x01]); }
            set { this._outputSignals.Value[0x01] = Measuring.SetTime(value); }
        }
        [XmlElement("Выключатель_отключить")]
        [DisplayName("Выключатель - отключение")]
        [Description("Выключатель - состояние отключения")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string SwitcherOff
        {
            get
            {
                ushort value = (this._outputSignals.Value[0x02]);
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._outputSignals.Value[0x02] = (ushort)Strings.Logic.IndexOf(value); }
        }
        [XmlElement("Выключатель_включить")]
        [DisplayName("Выключатель - включение")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string SwitcherOn
        {
            get
            {
                ushort value = (this._outputSignals.Value[0x03]);
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._outputSignals.Value[0x03] = (ushort)Strings.Logic.IndexOf(value); }
        }
        [XmlElement("Выключатель_ошибка")]
        [DisplayName("Выключатель - неисправность")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string SwitcherError
        {
            get
            {
                ushort value = (this._outputSignals.Value[0x04]);
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._outputSignals.Value[0x04] = (ushort)Strings.Logic.IndexOf(value); }
        }
        [XmlElement("Выключатель_блокировка")]
        [DisplayName("Выключатель - блокировка")]
        [Category("Входные сигналы")]
        [TypeConverter(typeof(LogicTypeConverter))]
        public string SwitcherBlock
        {
            get
            {
                ushort value = (this._outputSignals.Value[0x05]);
                if (value >= Strings.Logic.Count)
                {
                    value = (ushort)(Strings.Logic.Count - 1);
                }
                return Strings.Logic[value];
            }
            set { this._outputSignals.Value[0x05] = (ushort)Strings.Logic.IndexOf(value); }
        }
        [XmlElement("Выключатель_время")]
        [DisplayName("Выключатель - время отключения")]
        [Category("Входные сигналы")]
        public ulong SwitcherTime
        {
            get { return Measuring.GetTime(this._outputSignals.Value[0x06]); }
            set { this._outputSignals.Value[0x06] = Measuring.SetTime(value); }
        }
        [XmlElement("Выключатель_импульс")]
        [DisplayName("Выключатель - импульс")]
        [Category("Входные сигналы")]
        public ulong SwitcherImpulse
        {
            get { return Measuring.GetTime(this._outputSignals.Value[0x07]); }
            set { this._outputSignals.Value[0x07] = Measuring.SetTime(value); }
        }
        /// <summary>
        /// Getter only. Edits go to the items of this collection, which hold their own copies of
        /// the words. They reach _outputSignals only when SaveOutputSignals or SerializeBin copies
        /// ToUshort back.
        /// </summary>
        [Category("Выходные сигналы")]
        public COutputRele OutputRele
        {
            get { return this._outputRele; }
        }
        [XmlIgnore]
        [Category("Выходные сигналы")]
        public BitArray DispepairSignal
        {
            get { return new BitArray(new[] { Common.LOBYTE(this._outputSignals.Value[0x00]) }); }
            set { this._outputSignals.Value[0x00] = Common.BitsToUshort(value); }
        }

        /// <summary>
        /// Serialises the eight low-byte flags of word 0 for viewing. The setter ignores its input,
        /// so loading XML does not change the slot.
        /// </summary>
        [XmlElement("Неисправности")]
        public bool[] DispepairSignalXml
        {
            get
            {
                return this.DispepairSignal.Cast<bool>().ToArray();
            }
            set { }
        }

        /// <summary>
        /// Like OutputRele, the indicator items are copies. They are rebuilt when LoadOutputSignals
        /// completes or Deserialize runs, and written back by SaveOutputSignals and SerializeBin.
        /// </summary>
        [Category("Выходные сигналы")]
        public COutputIndicator OutputIndicator
        {
            get { return this._outputIndicator; }
        }

        public BitArray GetOutputLogicSignals(int channel)
        {
            if (channel < 0 || channel > 7)
                throw new ArgumentOutOfRangeException("Channel");
            // Each output logic channel occupies 5 words (80 bits). 8 channels × 5 = 40 words,
            // which matches the 0x1150..0x1178 slot.
            ushort[] array = new ushort[5];
            // Example: channel 2 copies words 10..14 of the logic slot into array.
            Array.ConstrainedCopy(this._outputLogic.Value, channel * 5, array, 0, 5);
            
            // TOBYTES with false is the opposite byte order to the true used elsewhere for slots.
            // Bit i of the result is bit i of the little-endian word sequence only under that
            // order.
            BitArray result = new BitArray(Common.TOBYTES(array, false));
            BitArray bitArray = new BitArray(Strings.Output.Count);
            // Only the first Strings.Output.Count bits are returned. This count must not exceed
            // 80, the 5-word span.
            for (int i = 0; i < bitArray.Count; i++)
            {
                bitArray[i] = result[i];
            }
            return bitArray;
        }
        
        public void SetOutputLogicSignals(int channel, BitArray values)
        {
            if (channel < 0 || channel > 7)
                throw new ArgumentOutOfRangeException("Channel");
            // Exactly 104 bits are required, but 5 words hold only 80. The i*16+j < 104 guard
            // never excludes anything, so bits 80..103 of values are dropped.
            if (104 != values.Count)
                throw new ArgumentOutOfRangeException("OutputLogic bits count");

            // The buffer starts at zero, so all five words of the channel are replaced. Bit j of
            // word i comes from values[i*16 + j]; for example, values[17] being true sets bit 1 of
            // word 1.
            ushort[] buffer = new ushort[5];

            for (int i = 0; i < 0x5; i++)
            {
                for (int j = 0; j < INPUT_LOGIC_OFFSET; j++)
                {
                    if (i * INPUT_LOGIC_OFFSET + j < 104)
                    {
                        if (values[i * INPUT_LOGIC_OFFSET + j])
                        {
                            buffer[i] += (ushort)Math.Pow(2, j);
                        }
                    }
                }
            }
            // Only this channel's five words change. SaveOutputSignals writes them afterwards with
            // the logic query.
            Array.ConstrainedCopy(buffer, 0, this._outputLogic.Value, channel * 5, 5);
        }

        #region Автоматика

        /// <summary>
        /// Only the main-page queries raise these events. The reserve read and write complete
        /// without any event of their own.
        /// </summary>
        public event Handler AutomaticsPageLoadOK;
        public event Handler AutomaticsPageLoadFail;
        public event Handler AutomaticsPageSaveOK;
        public event Handler AutomaticsPageSaveFail;

        /// <summary>
        /// Уставки автоматики
        /// </summary>
        [XmlElement("Автоматика_основные")]
        [DisplayName("Автоматика основные")]
        [Description("Автоматика - основная группа уставок")]
        [TypeConverter(typeof(RussianExpandableObjectConverter))]
        [Category("Автоматика")]
        public CAutomatics AutomaticsMain
        {
            // A replacement object is not tied to _automaticsPageMain until SetBuffer is called
            // with that array. SaveAutomaticsPage writes the slot, so edits made in an unattached
            // replacement stay in the replacement's own buffer.
            get { return this._cautomaticsMain; }
            set { this._cautomaticsMain = value; }
        }

        /// <summary>
        /// Уставки автоматики
        /// </summary>
        [XmlElement("Автоматика_резервные")]
        [DisplayName("Автоматика _резервные")]
        [Description("Автоматика - _резервная группа уставок")]
        [TypeConverter(typeof(RussianExpandableObjectConverter))]
        [Category("Автоматика")]
        public CAutomatics AutomaticsReserve
        {
            // The reserve setter behaves the same way: a replacement needs SetBuffer with
            // _automaticsPageReserve.Value before its edits reach the slot.
            get { return this._cautomaticsReserve; }
            set { this._cautomaticsReserve = value; }
        }
        /// <summary>
        /// Чтениe страницы автоматики
        /// </summary>
        public void LoadAutomaticsPage()
        {
            // The reserve page is requested before the main page. Only the main-page completion
            // raises AutomaticsPageLoadOK/Fail, so the event fires after both have been queued. A
            // failed reserve read is silent.
            this.LoadSlot(DeviceNumber, this._automaticsPageReserve, "LoadAutomaticsPageReserve" + DeviceNumber, this);
            this.LoadSlot(DeviceNumber, this._automaticsPageMain, "LoadAutomaticsPageMain" + DeviceNumber, this);
        }

        /// <summary>
        /// Запись страницы автоматики
        /// </summary>
        public void SaveAutomaticsPage()
        {
            // The reserve page is queued first. Only SaveAutomaticsPageMain has a completion
            // branch, which raises AutomaticsPageSaveOK or AutomaticsPageSaveFail.
            this.SaveSlot(DeviceNumber, this._automaticsPageReserve, "SaveAutomaticsPageReserve" + DeviceNumber, this);
            this.SaveSlot(DeviceNumber, this._automaticsPageMain, "SaveAutomaticsPageMain" + DeviceNumber, this);
        }
        #endregion Автоматика

        #endregion
        #endregion
        #region Диагностика

        #region [Загрузка диагностики]

        /// <summary>
        /// One-off read. It shares the LoadDiagnostic name with LoadDiagnosticCycle, so both
        /// complete through the same branch, and RemoveDiagnostic or the Make* methods act on
        /// whichever one is queued.
        /// </summary>
        public void LoadDiagnostic()
        {
            this.LoadSlot(DeviceNumber, this._diagnostic, "LoadDiagnostic" + DeviceNumber, this);
        }

        /// <summary>
        /// Начинает циклический прием диагностики (10 раз)
        /// </summary>
        public void LoadDiagnosticCycle()
        {
            // Passes a 1000 ms period and the count 10 to LoadSlotCycle. Completions arrive
            // through the LoadDiagnostic branch, just like the one-off read.
            this.LoadSlotCycle(DeviceNumber, this._diagnostic, "LoadDiagnostic" + DeviceNumber, TimeSpan.FromMilliseconds(1000), 10, this);
        }

        public void LoadAnalogSignalsCycle()
        {
            this.LoadSlotCycle(DeviceNumber, this._analog, "LoadAnalogSignals" + DeviceNumber, TimeSpan.FromMilliseconds(1000), 10, this);
        }

        /// <summary>
        /// The one-off analog read shares the LoadAnalogSignals name with LoadAnalogSignalsCycle.
        /// Both therefore complete through the same branch, and RemoveAnalogSignals removes either
        /// one.
        /// </summary>
        public void LoadAnalogSignals()
        {
            this.LoadSlot(DeviceNumber, this._analog, "LoadAnalogSignals" + DeviceNumber, this);
        }

        /// <summary>
        /// RemoveQuery and the Make*Quick and Make*Slow calls below find queries by exact name.
        /// Each must use the same prefix plus DeviceNumber that the queuing method built.
        /// </summary>
        public void RemoveDiagnostic()
        {
            this.MB.RemoveQuery("LoadDiagnostic" + DeviceNumber);
        }

        public void RemoveAnalogSignals()
        {
            this.MB.RemoveQuery("LoadAnalogSignals" + DeviceNumber);
        }

        public void MakeDiagnosticQuick()
        {
            MakeQueryQuick("LoadDiagnostic" + DeviceNumber);
        }

        public void MakeAnalogSignalsQuick()
        {
            MakeQueryQuick("LoadAnalogSignals" + DeviceNumber);
        }

        public void MakeDiagnosticSlow()
        {
            MakeQuerySlow("LoadDiagnostic" + DeviceNumber);
        }

        public void MakeAnalogSignalsSlow()
        {
            MakeQuerySlow("LoadAnalogSignals" + DeviceNumber);
        }
        #endregion

        #region Графики
        public void RemoveDateTime()
        {
            this.MB.RemoveQuery("LoadDateTime" + DeviceNumber);
        }

        public void MakeDateTimeQuick()
        {
            MakeQueryQuick("LoadDateTime" + DeviceNumber);
        }

        public void MakeDateTimeSlow()
        {
            MakeQuerySlow("LoadDateTime" + DeviceNumber);
        }

        /// <summary>
        /// Passes the flag straight to SuspendQuery for the LoadDateTime query that LoadTimeCycle
        /// queued.
        /// </summary>
        public void SuspendDateTime(bool suspend)
        {
            this.MB.SuspendQuery("LoadDateTime" + DeviceNumber, suspend);
        }

        public void SuspendAlarmJournal(bool suspend)
        {
            // The regex matches the "LoadALRecord<index>_<DeviceNumber>" names built in
            // mb_CompleteExchange. The underscore separates index and device number, so record 1
            // of device 23 cannot be confused with record 12 of device 3.
            List<Query> queries = MB.GetQueryByExpression(@"LoadALRecord(\d+)_" + DeviceNumber);
            // Each matching query is suspended or resumed on its own. A record query that the
            // chain queues after this call is not covered until the method is called again.
            for (int i = 0; i < queries.Count; i++)
            {
                this.MB.SuspendQuery(queries[i].name, suspend);
            }
        }

        /// <summary>
        /// Removing the queued record queries alone would not stop a record already in flight from
        /// queuing the next one. The flag set afterwards makes the chain end at its next completion
        /// check.
        /// </summary>
        public void RemoveAlarmJournal()
        {
            List<Query> queries = MB.GetQueryByExpression(@"LoadALRecord(\d+)_" + DeviceNumber);
            for (int i = 0; i < queries.Count; i++)
            {
                this.MB.RemoveQuery(queries[i].name);
            }
            _stopAlarmJournal = true;
        }
        #endregion [Графики]
        #endregion [Диагностика]

        #region Измерения. Группа сигналов
        //Измерения
        #region [Запись ТТ и максимального тока]

        #region [Запись времени]
        [Browsable(false)]
        public byte[] DateTime
        {
            // The seven slot words become 14 bytes, using the same true byte order as the slot
            // serialisation. The setter replaces the slot array, so the new word count follows the
            // byte array that is given.
            get { return Common.TOBYTES(this._datetime.Value, true); }
            set { this._datetime.Value = Common.TOWORDS(value, true); }
        }
        #endregion  
        
        #region [Загрузка и сохранени времени]
        /// <summary>
        /// Начинает циклический прием времени (10 раз)
        /// </summary>
        public void LoadTimeCycle()
        {
            // Shares the LoadDateTime name with RemoveDateTime, MakeDateTimeQuick,
            // MakeDateTimeSlow and SuspendDateTime, which all look the query up by that string.
            this.LoadSlotCycle(DeviceNumber, this._datetime, "LoadDateTime" + DeviceNumber, TimeSpan.FromMilliseconds(1000), 10, this);
        }

        /// <summary>
        /// Записывает время устройства
        /// </summary>
        public void SaveDateTime()
        {
            // No branch in mb_CompleteExchange matches SaveDateTime, so no event of this class
            // reports the result.
            this.SaveSlot(DeviceNumber, this._datetime, "SaveDateTime" + DeviceNumber, this);
        }
        #endregion
        #endregion [Запись ТТ и максимального тока]


        #region Аналоговые сигналы
        /// <summary>
        /// Analog words 0..7 map to Ig, Io, Ia, Ib, Ic, I0, I1 and I2. Ig and Io scale with TTNP
        /// and the rest with TT, each recomputed on every read from the last loaded _analog data.
        /// </summary>
        [Category("Аналоговые сигналы")]
        public double Ig
        {
            get { return Measuring.GetI(this._analog.Value[0x00], TTNP, false); }
        }
        [Category("Аналоговые сигналы")]
        public double Io
        {
            get { return Measuring.GetI(this._analog.Value[0x01], TTNP, false); }
        }
        [Category("Аналоговые сигналы")]
        public double Ia
        {
            get { return Measuring.GetI(this._analog.Value[0x02], TT, true); }
        }
        [Category("Аналоговые сигналы")]
        public double Ib
        {
            get { return Measuring.GetI(this._analog.Value[0x03], TT, true); }
        }
        [Category("Аналоговые сигналы")]
        public double Ic
        {
            get { return Measuring.GetI(this._analog.Value[0x04], TT, true); }
        }
        [Category("Аналоговые сигналы")]
        public double I0
        {
            get { return Measuring.GetI(this._analog.Value[0x05], TT, true); }
        }
        [Category("Аналоговые сигналы")]
        public double I1
        {
            get { return Measuring.GetI(this._analog.Value[0x06], TT, false); }
        }
        [Category("Аналоговые сигналы")]
        public double I2
        {
            get { return Measuring.GetI(this._analog.Value[0x07], TT, false); }
        } 
        #endregion Аналоговые сигналы

        #region [Загрузка и сохранение групп уставок]
        /// <summary>
        /// Выбор группы уставок
        /// </summary>
        /// <param name="value">True если первая группа</param>
        public void SelectConstraintGroup(bool value)
        {
            if (value)
                this._constraintGroup.Value[0x00] = 0x01;
            else
                this._constraintGroup.Value[0x00] = 0x00;
            // Value 1 selects the first group, as the parameter comment says. This query name is
            // not handled in mb_CompleteExchange, so no result event is raised.
            this.SaveSlot(DeviceNumber, this._constraintGroup, "МПЗ-02pro №" + DeviceNumber + ": Смена группы уставок",
                this);
        }

        /// <summary>
        /// Запрос подтверждения уставок
        /// </summary>
        public void ConfirmConstraint()
        {
            // The query name is not matched in mb_CompleteExchange, so, like
            // SelectConstraintGroup, this raises no event of its own.
            this.SetBit(DeviceNumber, 0, true, "МПЗ-02pro запрос подтверждения", this);
        }
        #endregion [Загрузка и сохранение групп уставок]
        #endregion [Измерения]

        #region [Журнал аварий]
        /// <summary>
        /// Чтение записи журнала аварий
        /// </summary>
        public void LoadAlarmJournal()
        {
            // This name has no separator between page index and DeviceNumber. Page 1 of device 23
            // and page 12 of device 3 produce the same string on a shared Modbus.
            this.LoadSlot(DeviceNumber, this._alarmJournalRead, "LoadAlarmJournalRecord" + this._alarmJournalRec + DeviceNumber, this);
        }

        /// <summary>
        /// Сброс индекса журнала аварий
        /// </summary>
        public void SaveAlarmJournalIndex()
        {
            // The local counter and the register value are both reset before the write is queued,
            // so a page read queued right after this call is already named for page 0.
            this._alarmJournalRec = 0;
            this._alarmJournalWrite.Value[0] = 0;
            // Writes 0 to the journal index register 0x2008 through SaveSlot6 and resets the local
            // page counter, so the next page read starts from record 0.
            this.SaveSlot6(DeviceNumber, this._alarmJournalWrite, "SaveAlarmJournal" + DeviceNumber, this);
        }
        #endregion [Журнал аварий]

        #region [Сериализация]
        /// <summary>
        /// Loading settings: every node must be present, because SelectSingleNode returning null
        /// surfaces as NullReferenceException and is re-thrown as a corrupt-file error. Malformed
        /// XML gets the same message.
        /// </summary>
        public void Deserialize(string binFileName)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // Only XmlException from Load is turned into the corrupt-file error. A missing or
                // unreadable file surfaces as whatever exception XmlDocument.Load throws.
                doc.Load(binFileName);
            }
            catch (XmlException)
            {
                throw new FileLoadException("Файл уставок МПЗ-02pro поврежден", binFileName);
            }
            try
            {
                // Node paths are the root МР301_уставки plus the element names that SerializeBin
                // writes; a renamed element on either side becomes a missing node and the
                // corrupt-file error. Date/time and diagnostics are restored too, overwriting any
                // values read from the device.
                DeserializeSlot(doc, "/МР301_уставки/Дата_время", this._datetime);
                DeserializeSlot(doc, "/МР301_уставки/Входные_сигналы", this._inputSignals);
                DeserializeSlot(doc, "/МР301_уставки/Выходные_сигналы", this._outputSignals);
                DeserializeSlot(doc, "/МР301_уставки/Выходные_Логические_Сигналы", this._outputLogic);
                DeserializeSlot(doc, "/МР301_уставки/Диагностика", this._diagnostic);
                DeserializeSlot(doc, "/МР301_уставки/Защиты_внешние_основные", this._externalDefensesMain);
                DeserializeSlot(doc, "/МР301_уставки/Защиты_внешние_резервные", this._externalDefensesReserve);
                DeserializeSlot(doc, "/МР301_уставки/Автоматика_основные", this._automaticsPageMain);
                DeserializeSlot(doc, "/МР301_уставки/Автоматика_резервные", this._automaticsPageReserve);
                DeserializeSlot(doc, "/МР301_уставки/Токовые_основные", this._tokDefensesMain);
                DeserializeSlot(doc, "/МР301_уставки/Токовые_резервные", this._tokDefensesReserve);
            }
            catch (NullReferenceException)
            {
                throw new FileLoadException("Файл уставок МПЗ-02pro поврежден", binFileName);
            }
            // The slots have just been replaced, so the typed wrappers are rebuilt from them.
            // Without this the property grid would show the previous settings.
            this.ExternalDefensesMain.SetBuffer(this._externalDefensesMain.Value);
            this.ExternalDefensesReserve.SetBuffer(this._externalDefensesReserve.Value);
            // DeserializeSlot gave each slot a new array, while the automatics wrappers still
            // reference the old one. Without these two calls, their edits would no longer reach
            // the slot that is saved.
            this.AutomaticsMain.SetBuffer(this._automaticsPageMain.Value);
            this.AutomaticsReserve.SetBuffer(this._automaticsPageReserve.Value);
            this.TokDefensesMain.SetBuffer(this._tokDefensesMain.Value);
            this.TokDefensesReserve.SetBuffer(this._tokDefensesReserve.Value);

            // Relays come from words 0x10..0x1F and indicators from words 0x08..0x0F of the
            // restored output slot, each copied into a fresh array before SetBuffer.
            ushort[] releBuffer = new ushort[INPUT_LOGIC_OFFSET];
            Array.ConstrainedCopy(this._outputSignals.Value, INPUT_LOGIC_OFFSET, releBuffer, 0, INPUT_LOGIC_OFFSET);
            this.OutputRele.SetBuffer(releBuffer);
            ushort[] indicatorBuffer = new ushort[0x08];
            Array.ConstrainedCopy(this._outputSignals.Value, 0x08, indicatorBuffer, 0, 0x08);
            this.OutputIndicator.SetBuffer(indicatorBuffer);
        }

        private static void DeserializeSlot(XmlDocument doc, string nodePath, slot slot)
        {
            // Slot length becomes whatever the Base64 payload holds. Wrapper SetBuffer calls then
            // throw if a file section has the wrong size, for example not 0x20 words for external
            // defenses.
            slot.Value = Common.TOWORDS(Convert.FromBase64String(doc.SelectSingleNode(nodePath).InnerText), true);
        }

        public void SerializeBin(string binFileName)
        {
            XmlDocument doc = new XmlDocument();
            // The root element name is the first step of every XPath used by Deserialize, so the
            // two must match.
            doc.AppendChild(doc.CreateElement("МР301_уставки"));

            // Copies wrapper edits into the raw slots before writing. Slots that are saved as-is
            // (date/time, diagnostics, input signals) are already raw. The count 32 is
            // ALARMJOURNAL_RECORD_CNT used as the 0x20-word external-defense length.
            Array.ConstrainedCopy(this.ExternalDefensesMain.ToUshort(), 0, this._externalDefensesMain.Value, 0, ALARMJOURNAL_RECORD_CNT);
            Array.ConstrainedCopy(this.ExternalDefensesReserve.ToUshort(), 0, this._externalDefensesReserve.Value, 0, ALARMJOURNAL_RECORD_CNT);
            Array.ConstrainedCopy(this.OutputRele.ToUshort(), 0, this._outputSignals.Value, INPUT_LOGIC_OFFSET, INPUT_LOGIC_OFFSET);
            Array.ConstrainedCopy(this.OutputIndicator.ToUshort(), 0, this._outputSignals.Value, 0x08, 0x08);
            // 8 × COUNT = 64 words, matching both CTokDefenses.LENGTH and the 0x40-word slot.
            Array.ConstrainedCopy(this.TokDefensesMain.ToUshort(), 0, this._tokDefensesMain.Value, 0, 8 * CTokDefenses.COUNT);
            Array.ConstrainedCopy(this.TokDefensesReserve.ToUshort(), 0, this._tokDefensesReserve.Value, 0, 8 * CTokDefenses.COUNT);

            // Element names here must stay equal to the XPath steps in Deserialize. The order of
            // the elements does not matter to SelectSingleNode.
            SerializeSlot(doc, "Дата_время", this._datetime);
            SerializeSlot(doc, "Входные_сигналы", this._inputSignals);
            SerializeSlot(doc, "Выходные_сигналы", this._outputSignals);
            SerializeSlot(doc, "Выходные_Логические_Сигналы", this._outputLogic);
            SerializeSlot(doc, "Диагностика", this._diagnostic);
            SerializeSlot(doc, "Защиты_внешние_основные", this._externalDefensesMain);
            SerializeSlot(doc, "Защиты_внешние_резервные", this._externalDefensesReserve);
            SerializeSlot(doc, "Автоматика_основные", this._automaticsPageMain);
            SerializeSlot(doc, "Автоматика_резервные", this._automaticsPageReserve);
            SerializeSlot(doc, "Токовые_основные", this._tokDefensesMain);
            SerializeSlot(doc, "Токовые_резервные", this._tokDefensesReserve);
            // XmlDocument.Save overwrites any existing file at that path.
            doc.Save(binFileName);
        }

        private static void SerializeSlot(XmlDocument doc, string nodeName, slot slot)
        {
            XmlElement element = doc.CreateElement(nodeName);
            // Slots are written big-endian (true), matching the TOWORDS(..., true) used when
            // reading them back.
            element.InnerText = Convert.ToBase64String(Common.TOBYTES(slot.Value, true));
            doc.DocumentElement.AppendChild(element);
        }
        #endregion [Сериализация]

        #region Внешние защиты
        /// <summary>
        /// Внешние защиты
        /// </summary>
        [Category("Внешние защиты")]
        public CExternalDefenses ExternalDefensesMain
        {
            // Unlike CAutomatics, these collections hold copies. SaveExternalDefenses and
            // SerializeBin read whatever object is set here through ToUshort, so replacing the
            // object is enough for its values to be saved.
            get { return this._cexternalDefensesMain; }
            set { this._cexternalDefensesMain = value; }
        }

        /// <summary>
        /// Внешние защиты
        /// </summary>
        [Category("Внешние защиты")]
        public CExternalDefenses ExternalDefensesReserve
        {
            get { return this._cexternalDefensesResereve; }
            set { this._cexternalDefensesResereve = value; }
        }

        /// <summary>
        /// Чтение внешних защит
        /// </summary>
        public void LoadExternalDefenses()
        {
            // Main is queued before reserve, and the reserve completion rebuilds both collections
            // and raises the event. A successful main read followed by a failed reserve read
            // therefore leaves both collections unchanged and raises ExternalDefensesLoadFail.
            this.LoadSlot(DeviceNumber, this._externalDefensesMain, "LoadExternalDefenses1" + DeviceNumber, this);
            this.LoadSlot(DeviceNumber, this._externalDefensesReserve, "LoadExternalDefenses2" + DeviceNumber, this);
        }

        /// <summary>
        /// Записьт внешних защит
        /// </summary>
        public void SaveExternalDefenses()
        {
            Array.ConstrainedCopy(this.ExternalDefensesMain.ToUshort(), 0, this._externalDefensesMain.Value, 0, ALARMJOURNAL_RECORD_CNT);
            Array.ConstrainedCopy(this.ExternalDefensesReserve.ToUshort(), 0, this._externalDefensesReserve.Value, 0, ALARMJOURNAL_RECORD_CNT);
            // Only "SaveExternalDefenses1" raises ExternalDefensesSaveOK/Fail; the result of the
            // reserve write is not reported separately.
            this.SaveSlot(DeviceNumber, this._externalDefensesMain, "SaveExternalDefenses1" + DeviceNumber, this);
            this.SaveSlot(DeviceNumber, this._externalDefensesReserve, "SaveExternalDefenses2" + DeviceNumber, this);
        }

        #endregion Внешние защиты

        #region  Токовые защиты

        #region [Свойства]
        /// <summary>
        /// Токовые защиты
        /// </summary>
        [Category("Токовые защиты")]
        public CTokDefenses TokDefensesMain
        {
            // Getter only. The items are copies rebuilt by SetBuffer, so edits reach the slot only
            // through SaveTokDefenses or SerializeBin.
            get { return this._ctokDefensesMain; }
        }

        /// <summary>
        /// Токовые защиты
        /// </summary>
        [Category("Токовые защиты")]
        public CTokDefenses TokDefensesReserve
        {
            get { return this._ctokDefensesReserve; }
        }

        /// <summary>
        /// Чтение токовых защит
        /// </summary>
        public void LoadTokDefenses()
        {
            // Same ordering as the automatics page: the reserve is loaded first and only the main
            // completion raises TokDefensesLoadOK/Fail.
            this.LoadSlot(DeviceNumber, this._tokDefensesReserve, "LoadTokDefensesReserve" + DeviceNumber, this);
            this.LoadSlot(DeviceNumber, this._tokDefensesMain, "LoadTokDefensesMain" + DeviceNumber, this);
        }

        /// <summary>
        /// Запись токовых защит
        /// </summary>
        public void SaveTokDefenses()
        {
            Array.ConstrainedCopy(this.TokDefensesMain.ToUshort(), 0, this._tokDefensesMain.Value, 0, 8 * CTokDefenses.COUNT);
            Array.ConstrainedCopy(this.TokDefensesReserve.ToUshort(), 0, this._tokDefensesReserve.Value, 0, 8 * CTokDefenses.COUNT);
            
            // Only "SaveTokDefensesMain" is mapped to TokDefensesSaveOK/Fail, so the reserve write
            // has no completion event of its own.
            this.SaveSlot(DeviceNumber, this._tokDefensesReserve, "SaveTokDefensesReserve" + DeviceNumber, this);
            this.SaveSlot(DeviceNumber, this._tokDefensesMain, "SaveTokDefensesMain" + DeviceNumber, this);
        }


        #endregion  Токовые защиты

        #endregion  Токовые защиты

        #region [INodeView]
        /// <summary>
        /// These members make the device a leaf in the node tree. It reports its own type, a fixed
        /// name and image, and no child nodes, and it can be deleted.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public Type ClassType
        {
            get { return typeof(MPZ02); }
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
            get { return Framework.Properties.Resources.mr301; }
        }
        [Browsable(false)]
        public string NodeName
        {
            get { return "МПЗ-02pro"; }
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
        #region [IDeviceView]
        /// <summary>
        /// Dispatches every finished Modbus query by name. Names are built as an operation prefix
        /// plus DeviceNumber, so several devices can share one Modbus object. The oscilloscope sees
        /// each query first, and the base handler runs last.
        /// </summary>
        protected override void mb_CompleteExchange(object sender, Query query)
        {
            this._oscilloscope.OnMbCompleteExchange(sender, query);

            #region Чтение журнала аварий
			// The chained alarm-journal reader. Each successful record is decoded, and then record
			// index+1 is requested until an empty record, ALARMJOURNAL_RECORD_CNT (32) records, or
			// RemoveAlarmJournal sets _stopAlarmJournal.
			if (IsIndexQuery(query.name, "LoadALRecord"))
            {
                // The index is the record number embedded in the name as
                // LoadALRecord<index>_<DeviceNumber>. The same number, plus one, selects the next
                // slot from _alarmJournal.
                int index = GetIndex(query.name, "LoadALRecord");
                if (query.fail == 0)
                {
                    // AddMessage skips records whose msg is "Пусто", and GetMessage never returns
                    // that text. IsMessageEmpty(index) therefore needs record N at list position N:
                    // record 0 starts a new chain with an empty list and clears the stop flag.
                    if (index == 0)
                    {
                        this._stopAlarmJournal = false;
                        this._alarmJournalRecords = new CAlarmJournal(this);
                    }
                    this._alarmJournalRecords.AddMessage(query.readBuffer);
                    // Example: records 0..4 decode as real messages and record 5 reads as "Журнал
                    // пуст". The chain raises AlarmJournalRecordLoadOk for records 0..4, then
                    // AlarmJournalLoadOk when record 5 arrives, and queues nothing more.
                    if (this._alarmJournalRecords.IsMessageEmpty(index))
                    {
                        if (AlarmJournalLoadOk != null)
                        {
                            AlarmJournalLoadOk(this);
                        }
                    }
                    else
                    {
                        if (AlarmJournalRecordLoadOk != null)
                        {
                            AlarmJournalRecordLoadOk(this, index);
                        }
                        index++;
                        // Example: after record 31 the index becomes 32, which fails the test, so
                        // AlarmJournalLoadOk is raised instead of a 33rd request.
                        if ((index < ALARMJOURNAL_RECORD_CNT)&&(!_stopAlarmJournal))
                        {
                            // The next record comes from its own slot, 0x40 words past the
                            // previous one. Record 6, for example, is read from 0x2980.
                            LoadSlot(DeviceNumber, this._alarmJournal[index], "LoadALRecord" + index + "_" + DeviceNumber, this);
                        }
                        else
                        {
                            if (AlarmJournalLoadOk != null)
                            {
                                AlarmJournalLoadOk(this);
                            }
                        }
                    }
                }
                else
                {
                    // A failed record raises only this event and queues no successor, so the chain
                    // stops without AlarmJournalLoadOk.
                    if (AlarmJournalRecordLoadFail != null)
                    {
                        AlarmJournalRecordLoadFail(this, index);
                    }
                }
            }
            #region Постраничная загрузка журнала аварий
            // The query name embeds _alarmJournalRec, and the counter is incremented before Raise.
            // The next LoadAlarmJournal call therefore asks for the following page under a new
            // name. SaveAlarmJournalIndex resets the counter to 0.
            if (("LoadAlarmJournalRecord" + this._alarmJournalRec.ToString() + DeviceNumber) == query.name)
            {
                this._alarmJournalRec++;
                // Raise receives the page slot by reference, and the counter has already been
                // advanced. AlarmJournalLoadOK handlers that read AlarmJournalPageIndex therefore
                // see the number of completed pages, including this one.
                this.Raise(query, this.AlarmJournalLoadOK, this.AlarmJournalLoadFail, ref this._alarmJournalRead);
                // The same slot object is added on every page, so CurrentAlarmJournal holds
                // repeated references to one slot, not separate snapshots.
                this.CurrentAlarmJournal.Add(this._alarmJournalRead);
            }
            #endregion
            if (("SaveAlarmJournal" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.AlarmJournalSaveOK, this.AlarmJournalSaveFail);
            } 
            #endregion
            
            // A failed logic read leaves _outputLogic untouched and raises no event. The outcome
            // of the whole output load is reported only by the LoadOutputSignals branch.
            if (("LoadOutputLogic" + DeviceNumber) == query.name && query.fail == 0)
            {
                this._outputLogic.Value = Common.TOWORDS(query.readBuffer, true);
            }
            // The slot and the relay/indicator objects are overwritten from readBuffer only when
            // the read succeeded.
            if (("LoadOutputSignals" + DeviceNumber) == query.name)
            {
                if (query.fail == 0)
                {
                    this._outputSignals.Value = Common.TOWORDS(query.readBuffer, true);
                    // Relay words 0x10..0x1F and indicator words 0x08..0x0F are copied into fresh
                    // arrays, and the wrappers store word values. Later grid edits therefore do
                    // not touch _outputSignals until SaveOutputSignals copies them back.
                    ushort[] temp = new ushort[INPUT_LOGIC_OFFSET];
                    Array.ConstrainedCopy(this._outputSignals.Value, INPUT_LOGIC_OFFSET, temp, 0, INPUT_LOGIC_OFFSET);
                    this._outputRele.SetBuffer(temp);
                    ushort[] temp2 = new ushort[0x08];
                    Array.ConstrainedCopy(this._outputSignals.Value, 0x08, temp2, 0, 0x08);
                    this._outputIndicator.SetBuffer(temp2);
                    if (this.OutputSignalsLoadOK != null)
                    {
                        this.OutputSignalsLoadOK(this);
                    }
                }
                else
                {
                    if (this.OutputSignalsLoadFail != null)
                    {
                        this.OutputSignalsLoadFail(this);
                    }
                }
            }
            if (("SaveOutputSignals" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.OutputSignalsSaveOK, this.OutputSignalsSaveFail);
            }
            // The main block is stored without raising an event. ExternalDefensesMain is rebuilt
            // from it only in the reserve branch below.
            if (("LoadExternalDefenses1" + DeviceNumber) == query.name && query.fail == 0)
            {
                this._externalDefensesMain.Value = Common.TOWORDS(query.readBuffer, true);
            }
            // The main and reserve collections are both rebuilt only when the second (reserve)
            // read completes. This relies on query 1 finishing before query 2. The buffers are
            // assigned only when the read succeeded.
            if (("LoadExternalDefenses2" + DeviceNumber) == query.name)
            {
                if (query.fail == 0)
                {
                    this._externalDefensesReserve.Value = Common.TOWORDS(query.readBuffer, true);
                    // Both wrappers are rebuilt here, the main one from the words stored by the
                    // earlier main completion.
                    this.ExternalDefensesMain.SetBuffer(this._externalDefensesMain.Value);
                    this.ExternalDefensesReserve.SetBuffer(this._externalDefensesReserve.Value);
                    if (this.ExternalDefensesLoadOK != null)
                    {
                        this.ExternalDefensesLoadOK(this);
                    }
                }
                else
                {
                    if (this.ExternalDefensesLoadFail != null)
                    {
                        this.ExternalDefensesLoadFail(this);
                    }
                }
            }
            if (("SaveExternalDefenses1" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.ExternalDefensesSaveOK, this.ExternalDefensesSaveFail);
            }
            // Raise receives the slot by reference for load queries and no slot for save queries.
            // The OK/Fail choice for these names is made inside that method.
            if (("LoadInputSignals" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.InputSignalsLoadOK, this.InputSignalsLoadFail, ref this._inputSignals);
            }
            if (("SaveInputSignals" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.InputSignalsSaveOK, this.InputSignalsSaveFail);
            }
            if (("AlarmJournalLoadInputSignals" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.AlarmJournalInputSignalsLoadOK, this.AlarmJournalInputSignalsLoadFail, ref this._inputSignals);
            }

            // The reserve current-defense block is stored and its wrapper rebuilt without raising
            // an event, and a failed reserve read is not reported.
            if (("LoadTokDefensesReserve" + DeviceNumber) == query.name)
            {
                if (query.fail == 0)
                {
                    this._tokDefensesReserve.Value = Common.TOWORDS(query.readBuffer, true);
                    this._ctokDefensesReserve.SetBuffer(this._tokDefensesReserve.Value);
                }
            }
            if (("LoadTokDefensesMain" + DeviceNumber) == query.name)
            {
                if (query.fail == 0)
                {
                    this._tokDefensesMain.Value = Common.TOWORDS(query.readBuffer, true);
                    this._ctokDefensesMain.SetBuffer(this._tokDefensesMain.Value);

                    if (this.TokDefensesLoadOK != null)
                    {
                        this.TokDefensesLoadOK(this);
                    }
                }
                else
                {
                    if (this.TokDefensesLoadFail != null)
                    {
                        this.TokDefensesLoadFail(this);
                    }
                }
            }
            if (("SaveTokDefensesMain" + DeviceNumber) == query.name)
            {
                this.Raise(query,this.TokDefensesSaveOK,this.TokDefensesSaveFail);
            }
            // Copies into the existing 0x18-word array rather than replacing it, so the
            // CAutomatics object keeps sharing that array. A readBuffer shorter than 0x18 words
            // makes ConstrainedCopy throw here.
            if (("LoadAutomaticsPageReserve" + DeviceNumber) == query.name)
            {
                if (query.fail == 0)
                {
                    Array.ConstrainedCopy(Common.TOWORDS(query.readBuffer, true), 0, this._automaticsPageReserve.Value, 0x00, 0x18);
                    this.AutomaticsReserve.SetBuffer(this._automaticsPageReserve.Value);
                }
            }
            if (("LoadAutomaticsPageMain" + DeviceNumber) == query.name)
            {
                if (query.fail == 0)
                {
                    Array.ConstrainedCopy(Common.TOWORDS(query.readBuffer, true), 0, this._automaticsPageMain.Value, 0x00, 0x18);
                    this.AutomaticsMain.SetBuffer(this._automaticsPageMain.Value);
                    if (this.AutomaticsPageLoadOK != null)
                    {
                        this.AutomaticsPageLoadOK(this);
                    }
                }
                else
                {
                    if (this.AutomaticsPageLoadFail != null)
                    {
                        this.AutomaticsPageLoadFail(this);
                    }
                }
            }
            if (("SaveAutomaticsPageMain" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.AutomaticsPageSaveOK, this.AutomaticsPageSaveFail);
            }
            // Diagnostic and date/time results go straight through Raise with the slot by
            // reference. This covers one-off and cyclic queries alike, since they share the name.
            if (("LoadDiagnostic" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.DiagnosticLoadOk, this.DiagnosticLoadFail, ref this._diagnostic);
            }
            if (("LoadDateTime" + DeviceNumber) == query.name)
            {
                this.Raise(query, this.DateTimeLoadOk, this.DateTimeLoadFail, ref this._datetime);
            }
            // While input signals have never been loaded, each analog completion triggers
            // LoadInputSignals instead of raising an event. This is because TT and TTNP, which
            // scale the currents, live in the input slot. AnalogSignalsLoadOK only starts once
            // _inputSignals.Loaded is true.
            if (("LoadAnalogSignals" + DeviceNumber) == query.name)
            {
                // Loaded is a slot flag set outside this class; LoadSlot is assumed to set it on
                // the first successful read.
                if (!this._inputSignals.Loaded)
                {
                    this.LoadInputSignals();
                }
                else
                {
                    this.Raise(query, this.AnalogSignalsLoadOK, this.AnalogSignalsLoadFail, ref this._analog);
                }
            }
            // The base handler runs after every branch here. For LoadALRecord queries it therefore
            // sees query.readBuffer after AddMessage has swapped its bytes.
            base.mb_CompleteExchange(sender, query);
        }

        /// <summary>
        /// Все формы устройства
        /// </summary>
        public Type[] Forms
        {
            get
            {
                // Reading Forms also rewrites an old version label to "2.15".
                if (DeviceVersion == "До версии 2.15")
                {
                    DeviceVersion = "2.15";
                }
                return new[]
                {
                    typeof(ConfigurationForm), typeof(MeasuringForm), typeof(AlarmJournalForm), typeof(SystemJournalForm)
                };
            }
        }
        
        public List<string> Versions
        {
            get { return new List<string> {"2.16"};}
        }
        #endregion [IDeviceView]
        #region [Classes]

        #region [CAlarmJournal]

        /// <summary>
        /// Decodes the records of the chained journal read into AlarmRecord values with
        /// display-ready strings. Currents are scaled with the device's TT and TTNP at the moment
        /// AddMessage runs, so a record keeps the values computed from whatever the input slot held
        /// then.
        /// </summary>
        public class CAlarmJournal
        {
            /// <summary>
            /// сообщения журнала аварий
            /// </summary>
            private Dictionary<ushort, string> _msgDictionary;
            /// <summary>
            /// коды аварий
            /// </summary>
            private Dictionary<byte, string> _codeDictionary;
            /// <summary>
            /// типы аварий
            /// </summary>
            private Dictionary<byte, string> _typeDictionary;
            /// <summary>
            /// Supplies TT and TTNP at decode time. It is null after the parameterless constructor.
            /// </summary>
            private MPZ02 _device;
            /// <summary>
            /// Capacity 0x20 matches ALARMJOURNAL_RECORD_CNT. The list is never cleared here; MPZ02
            /// starts each chained read with a new instance.
            /// </summary>
            private List<AlarmRecord> _messages = new List<AlarmRecord>(0x20);

            /// <summary>
            /// Leaves the device and the dictionaries null, so AddMessage and the lookup methods
            /// need the constructor that takes the device.
            /// </summary>
            public CAlarmJournal() {}

            public CAlarmJournal(MPZ02 device)
            {
                _device = device;
                _msgDictionary = new Dictionary<ushort, string>(6);
                _codeDictionary = new Dictionary<byte, string>(19);
                _typeDictionary = new Dictionary<byte, string>(9);

                _msgDictionary.Add(0, "Журнал пуст");
                _msgDictionary.Add(1, "Сигнализация");
                _msgDictionary.Add(2, "Отключение");
                _msgDictionary.Add(3, "Блокировка");
                _msgDictionary.Add(4, "Неуспешное АПВ");
                _msgDictionary.Add(118, "Журнал пуст"); //m
                _msgDictionary.Add(147, "Журнал пуст"); //C0
                _msgDictionary.Add(255, "Нет сообщения"); //FF
                _msgDictionary.Add(84, "Нет сообщения"); //54

                _codeDictionary.Add(0x01, "ВЗ-1");
                _codeDictionary.Add(0x02, "ВЗ-2");
                _codeDictionary.Add(0x03, "ВЗ-3");
                _codeDictionary.Add(0x04, "ВЗ-4");
                _codeDictionary.Add(0x05, "ВЗ-5");
                _codeDictionary.Add(0x06, "ВЗ-6");
                _codeDictionary.Add(0x07, "ВЗ-7");
                _codeDictionary.Add(0x08, "ВЗ-8");
                _codeDictionary.Add(0x09, "I>");
                _codeDictionary.Add(0x0A, "I>>");
                _codeDictionary.Add(0x0B, "I>>>");
                _codeDictionary.Add(0x0C, "I>>>>");
                _codeDictionary.Add(0x0D, "I0>");
                _codeDictionary.Add(0x0E, "I0>>");
                _codeDictionary.Add(0x0F, "I2>");
                _codeDictionary.Add(0x10, "I2>>");
                _codeDictionary.Add(0x11, "АЧР");
                _codeDictionary.Add(0x12, "АВР");

                _typeDictionary.Add(0x00, "ВЗ");
                _typeDictionary.Add(0x01, "Ig");
                _typeDictionary.Add(0x02, "Io");
                _typeDictionary.Add(0x03, "Ia");
                _typeDictionary.Add(0x04, "Ib");
                _typeDictionary.Add(0x05, "Ic");
                _typeDictionary.Add(0x06, "I0");
                _typeDictionary.Add(0x07, "I1");
                _typeDictionary.Add(0x08, "I2");
            }

            public int Count
            {
                get { return this._messages.Count; }
            }

            public AlarmRecord this[int i]
            {
                get { return this._messages[i]; }
            }

            /// <summary>
            /// True only for the text "Журнал пуст". Codes 0, 118 and 147 produce it, and so does
            /// every unknown code through the GetMessage fallback; message byte 7, for example,
            /// reads as empty and ends the chain. An index at or past Count throws.
            /// </summary>
            public bool IsMessageEmpty(int i)
            {
                return "Журнал пуст" == this._messages[i].msg;
            }

            /// <summary>
            /// Swaps the bytes in place, so the caller's readBuffer is modified too. Returns false
            /// without storing when the decoded message is "Пусто".
            /// </summary>
            public bool AddMessage(byte[] value)
            {
                Common.SwapArrayItems(ref value);

                // The result reports whether the record was stored. mb_CompleteExchange does not
                // use it and relies on IsMessageEmpty instead.
                bool isValid;
                AlarmRecord record = this.CreateMessage(value);
                if ("Пусто" == record.msg)
                {
                    isValid = false;
                }
                else
                {
                    isValid = true;                    
                    this._messages.Add(record);
                }
                return isValid;
            }

            /// <summary>
            /// Same table and fallback as MPZ02.GetMessage: a byte with no entry returns the text
            /// for 0.
            /// </summary>
            public string GetMessage(byte b)
            {
                try
                {
                    return this._msgDictionary[b];
                }
                catch (KeyNotFoundException)
                {
                    return this._msgDictionary[0];
                }
            }

            public void d()
            {
                
            }

            /// <summary>
            /// Expects 14 bytes copied from offset 2. After the swap, every second byte holds a
            /// field: 4 day-position, 2 month-position, 0 year-position, then time fields at 6, 8,
            /// 10, 12.
            /// </summary>
            public string GetDateTime(byte[] datetime)
            {
                return 
                    datetime[4].ToString("d2") + "-" +
                    datetime[2].ToString("d2") + "-" +
                    datetime[0].ToString("d2") + " " + 

                    datetime[6].ToString("d2") + ":" +
                    datetime[8].ToString("d2") + ":" +
                    datetime[10].ToString("d2") + ":" +
                    datetime[12].ToString("d2");
            }

            /// <summary>
            /// Takes seven consecutive bytes and prints bytes 2, 1 and 0 as the date, then bytes
            /// 3..6 as the time. The d2 format pads to at least two digits, so a value of 100 or
            /// more prints three.
            /// </summary>
            public string GetDateTimeOSC(byte[] datetime)
            {
                return
                    datetime[2].ToString("d2") + "-" +
                    datetime[1].ToString("d2") + "-" +
                    datetime[0].ToString("d2") + " " +

                    datetime[3].ToString("d2") + ":" +
                    datetime[4].ToString("d2") + ":" +
                    datetime[5].ToString("d2") + ":" +
                    datetime[6].ToString("d2");
            }
        
            /// <summary>
            /// Same layout as GetDateTimeOSC for an int array; elements 0..6 must exist.
            /// </summary>
            public string GetDateTimeINT(int[] datetime)
            {
                return
                    datetime[2].ToString("d2") + "-" +
                    datetime[1].ToString("d2") + "-" +
                    datetime[0].ToString("d2") + " " +

                    datetime[3].ToString("d2") + ":" +
                    datetime[4].ToString("d2") + ":" +
                    datetime[5].ToString("d2") + ":" +
                    datetime[6].ToString("d2");
            }
        
        /// <summary>
        /// Same logic as MPZ02.GetCode, but using this object's code table. The two must change
        /// together.
        /// </summary>
        public string GetCode(byte codeByte, byte phaseByte)
            {


                string state = ((codeByte & 0x80) == 0) ? "основная" : "резерв.";
                string phase = "";
                phase += (phaseByte & 8) == 0 ? " " : "_";
                phase += (phaseByte & 1) == 0 ? " " : "A";
                phase += (phaseByte & 2) == 0 ? " " : "B";
                phase += (phaseByte & 4) == 0 ? " " : "C";

                byte codeVal = (byte)(codeByte & 0x7F);
                try
                {
                    return String.Format("{0} {1} {2}", this._codeDictionary[codeVal], state, phase);
                }
                catch (KeyNotFoundException)
                {
                    return "";
                }
            }

            /// <summary>
            /// Reads TT from the owning device at call time, so decoded values depend on the input
            /// slot being loaded before the record arrives.
            /// </summary>
            public string GetTypeValue(ushort damageWord, byte typeByte)
            {
                double val = Measuring.GetI(damageWord, this._device.TT, true);                
                try
                {
                    return String.Format("{0} = {1:F2}", this._typeDictionary[typeByte], val);
                }
                catch (KeyNotFoundException)
                {
                    return "";
                }
            }

            private AlarmRecord CreateMessage(byte[] buffer)
            {
                
            
                AlarmRecord record = new AlarmRecord();

                // The byte offsets below match the AlarmJournal* getters of MPZ02, applied here to
                // the byte-swapped readBuffer instead of _AlarmBuffer.
                record.msg = this.GetMessage(buffer[0x00]);

                // Bytes 0x02..0x0F of the record hold the date/time; the code byte follows at
                // 0x10.
                byte[] datetime = new byte[14];
                Array.ConstrainedCopy(buffer, 0x02, datetime, 0, 14);

                // GetDateTime reads every second byte of the 14-byte copy, at positions 0 to 12.
                record.time = this.GetDateTime(datetime);

                // Same code byte 0x10 and phase byte 0x12 as AlarmJournalCODE. The type byte at
                // 0x13 and the value word at 0x14..0x15 follow.
                record.code = this.GetCode(buffer[INPUT_LOGIC_OFFSET], buffer[0x12]);

                record.type_value = this.GetTypeValue(Common.TOWORD(buffer[0x15], buffer[0x14]), buffer[0x13]);
                double val_ia = Measuring.GetI(Common.TOWORD(buffer[0x17], buffer[0x16]), this._device.TT, true);
                double val_ib = Measuring.GetI(Common.TOWORD(buffer[0x19], buffer[0x18]), this._device.TT, true);
                double val_ic = Measuring.GetI(Common.TOWORD(buffer[0x1B], buffer[0x1A]), this._device.TT, true);
                double val_io = Measuring.GetI(Common.TOWORD(buffer[0x1D], buffer[0x1C]), this._device.TTNP, false);
                double val_ig = Measuring.GetI(Common.TOWORD(buffer[0x1F], buffer[0x1E]), this._device.TTNP, false);
                double val_i0 = Measuring.GetI(
                    Common.TOWORD(buffer[0x21], buffer[ALARMJOURNAL_RECORD_CNT]), this._device.TT, true);
                double val_i1 = Measuring.GetI(Common.TOWORD(buffer[0x23], buffer[0x22]), this._device.TT, true);
                double val_i2 = Measuring.GetI(Common.TOWORD(buffer[0x25], buffer[0x24]), this._device.TT, true);
                record.Ia = String.Format("{0:F2}", val_ia);
                record.Ib = String.Format("{0:F2}", val_ib);
                record.Ic = String.Format("{0:F2}", val_ic);
                record.Io = String.Format("{0:F2}", val_io);
                record.Ig = String.Format("{0:F2}", val_ig);
                record.I0 = String.Format("{0:F2}", val_i0);
                record.I1 = String.Format("{0:F2}", val_i1);
                record.I2 = String.Format("{0:F2}", val_i2);

                // The highest offset read is 0x27, so a record needs 40 bytes, exactly the 20
                // words that each _alarmJournal slot requests.
                byte[] in1 = new [] {buffer[0x26]};
                byte[] in2 = new [] {buffer[0x27]};
                record.inSignals1 = Common.BitsToString(new BitArray(in1));
                record.inSignals2 = Common.BitsToString(new BitArray(in2));
                
                return record;
            }
        }

        #endregion

        #region [MeasureTransDataTransfer]

        /// <summary>
        /// XML carrier for one logic channel: a flat list of strings written as repeated Дискрет
        /// elements.
        /// </summary>
        public class LogicSignalUnitDataTransfer
        {
            [XmlElement("Дискрет")]
            public List<string> Value = new List<string>();
            /// <summary>
            /// Clears the list first, then adds the enum name of each state in order, so a 16-entry
            /// array always yields 16 strings.
            /// </summary>
            public void FillValues(LogicState[] logicStates)
            {
                this.Value.Clear();
                foreach (LogicState state in logicStates)
                {
                    this.Value.Add(state.ToString());
                }
            }

            /// <summary>
            /// Adds the Strings.OutputSignals name for each set bit. The bit array must not be
            /// longer than that list.
            /// </summary>
            public void FillOutValuesFromBitArray(BitArray bitArray)
            {
                this.Value.Clear();
                for (int i = 0; i < bitArray.Count; i++)
                {
                    if (bitArray[i])
                        this.Value.Add(Strings.OutputSignals[i]);
                }
            }
        }

        /// <summary>
        /// Eight channels, four И and four ИЛИ, matching channels 0..7 of GetInputLogicSignals in
        /// the order that InputLogicSignalStruct fills them.
        /// </summary>
        public class InputLogicSignalDataTransfer
        {
            [XmlElement("И1")]
            public LogicSignalUnitDataTransfer And1Signal = new LogicSignalUnitDataTransfer();
            [XmlElement("И2")]
            public LogicSignalUnitDataTransfer And2Signal = new LogicSignalUnitDataTransfer();
            [XmlElement("И3")]
            public LogicSignalUnitDataTransfer And3Signal = new LogicSignalUnitDataTransfer();
            [XmlElement("И4")]
            public LogicSignalUnitDataTransfer And4Signal = new LogicSignalUnitDataTransfer();
            [XmlElement("ИЛИ1")]
            public LogicSignalUnitDataTransfer Or1Signal = new LogicSignalUnitDataTransfer();
            [XmlElement("ИЛИ2")]
            public LogicSignalUnitDataTransfer Or2Signal = new LogicSignalUnitDataTransfer();
            [XmlElement("ИЛИ3")]
            public LogicSignalUnitDataTransfer Or3Signal = new LogicSignalUnitDataTransfer();
            [XmlElement("ИЛИ4")]
            public LogicSignalUnitDataTransfer Or4Signal = new LogicSignalUnitDataTransfer();
        }

        #endregion

        
        #region [COutputRele]
        /// <summary>
        /// Eight relays × 2 words = 16 words, taken from output-signal words 0x10..0x1F. Each item
        /// holds a signal/type word followed by an impulse word.
        /// </summary>
        [TypeConverter(typeof(CollectionItemsConverter))]
        public class COutputRele : ICollection
        {
            #region [Constants]

            /// <summary>
            /// OFFSET equals the relay start word 0x10 in the output-signal slot, and LENGTH is two
            /// words per relay times COUNT.
            /// </summary>
            public const int LENGTH = 0x10;
            public const int COUNT = 8;
            public const int OFFSET = INPUT_LOGIC_OFFSET;

            #endregion

            #region [Private fields]

            private List<OutputReleItem> _releList = new List<OutputReleItem>(COUNT);

            #endregion

            #region [Ctor's]

            /// <summary>
            /// Starts with eight zeroed relays, so ToUshort and the indexer work before any load.
            /// </summary>
            public COutputRele()
            {
                this.SetBuffer(new ushort[LENGTH]);
            }

            #endregion

            #region [Public members]
            [DisplayName("Количество")]
            public int Count
            {
                get
                {
                    return this._releList.Count;
                }
            }
            #endregion

            #region [Methods]
            public void SetBuffer(ushort[] values)
            {
                this._releList.Clear();
                // Exactly LENGTH (16) words are required; the list is cleared before the check, so
                // a throw leaves the collection empty.
                if (values.Length != LENGTH)
                    throw new ArgumentOutOfRangeException("Rele values", LENGTH, "Output rele length must be 10");
                // Item k takes words 2k and 2k+1. Relay 3, for example, comes from words 6 and 7,
                // which are output-slot words 0x16 and 0x17.
                for (int i = 0; i < LENGTH; i += 2)
                {
                    this._releList.Add(new OutputReleItem(values[i], values[i + 1]));
                }
            }

            public ushort[] ToUshort()
            {
                ushort[] values = new ushort[LENGTH];                
                for (int i = 0; i < COUNT; i++)
                {
                    // ToUshort assumes exactly COUNT items. Items added through Add beyond COUNT
                    // are not written out, and fewer than COUNT throw.
                    values[i*2] = this._releList[i].Value[0];
                    values[i*2 + 1] = this._releList[i].Value[1];
                }
                return values;
            }

            #endregion

            #region [INDEX]

            /// <summary>
            /// Получение структуры одного выходного реле
            /// </summary>
            /// <param name="i">Индекс реле</param>
            /// <returns>Структура выходного реле</returns>
            public OutputReleItem this[int i]
            {
                // Replacing an item changes only this list. The slot sees it after ToUshort is
                // copied back.
                get { return this._releList[i]; }
                set { this._releList[i] = value; }
            }

            #endregion

            #region [ICollection]

            public void Add(OutputReleItem item)
            {
                this._releList.Add(item);
            }

            public void CopyTo(Array array, int index)
            {

            }

            [Browsable(false)]
            public bool IsSynchronized
            {
                get { return false; }
            }

            /// <summary>
            /// SyncRoot returns the collection itself and IsSynchronized reports false; no member
            /// here takes a lock.
            /// </summary>
            [Browsable(false)]
            public object SyncRoot
            {
                get { return (this); }
            }

            public IEnumerator GetEnumerator()
            {
                return this._releList.GetEnumerator();
            }

            #endregion
        }

        #endregion

        #region [OutputReleItem]

        /// <summary>
        /// Holds one relay as two words. The first, _hiWord, carries the signal index in its low
        /// byte and the blinker flag in bit 8. The second, _loWord, carries the impulse time.
        /// </summary>
        public class OutputReleItem
        {
            #region [Private fields]

            private ushort _hiWord;
            private ushort _loWord;

            #endregion

            #region [Ctor's]
            public OutputReleItem()
            {
            }
            /// <summary>
            /// The collection passes the first word of each pair as hiWord, and Value returns the
            /// words in the same order, so a load followed by ToUshort keeps the word order.
            /// </summary>
            public OutputReleItem(ushort hiWord, ushort loWord)
            {
                this.SetItem(hiWord,loWord);
            }
            #endregion

            #region [Public methods]

            /// <summary>
            /// Every relay shows the same fixed text, so in the grid relays are told apart only by
            /// position.
            /// </summary>
            public override string ToString()
            {
                return "Выходное реле";
            }

            /// <summary>
            /// The getter returns a new array each time, so writing into it changes nothing. Assign
            /// a whole two-element array instead.
            /// </summary>
            public ushort[] Value
            {
                get { return new ushort[] {this._hiWord, this._loWord}; }
                set
                {
                    _hiWord = value[0];
                    _loWord = value[1];
                }
            }

            public void SetItem(ushort hiWord, ushort loWord)
            {
                this._hiWord = hiWord;
                this._loWord = loWord;
            }

            [XmlIgnore, Browsable(false)]
            public bool IsBlinker
            {
                get
                {
                    // Bit 8 (the low bit of the high byte) selects blinker; the low byte holds the
                    // signal index.
                    return (this._hiWord & 0x100) != 0;
                }
                set
                {
                    if (value)
                        this._hiWord |= 0x100;
                    else
                    {
                        // Clearing the flag by setting it and then subtracting it leaves the other
                        // bits untouched. It is equivalent to &= ~0x100.
                        this._hiWord |= 0x100;
                        this._hiWord -= 0x100;
                    }
                }
            }

            [XmlAttribute("Тип"), DisplayName("Тип"), Description("Тип сигнала реле"), Category("Текстовый вид")]
            [TypeConverter(typeof(BlinkerTypeConverter))]
            public string Type
            {
                get { return this.IsBlinker ? "Блинкер" : "Повторитель"; }
                // Any text other than the two type names throws ArgumentException and leaves the
                // flag unchanged.
                set
                {
                    if ("Блинкер" == value) this.IsBlinker = true;
                    else if ("Повторитель" == value) this.IsBlinker = false;
                    else throw new ArgumentException("Rele type undefined", "Type");
                }
            }

            /// <summary>
            /// Replaces only the low byte and keeps the blinker flag in the high byte.
            /// </summary>
            [XmlIgnore, Browsable(false)]
            public byte SignalByte
            {
                get { return Common.LOBYTE(this._hiWord); }
                set { this._hiWord = Common.TOWORD(Common.HIBYTE(this._hiWord), value); }
            }

            [XmlAttribute("Сигнал"), DisplayName("Вид"), Description("Вид сигнала реле"), Category("Текстовый вид")
            , TypeConverter(typeof(AllSignalsTypeConverter))]
            public string SignalString
            {
                get
                {
                    // Starts from the last entry of Strings.All and uses the stored index only
                    // when it is in range. Example: with 40 names, index 45 shows the 40th name.
                    string val = Strings.All[Strings.All.Count - 1];
                    if (Common.LOBYTE(this._hiWord) < Strings.All.Count)
                    {
                        val = Strings.All[Common.LOBYTE(this._hiWord)];
                    }
                    return val;
                }
                set
                {
                    // An unknown name gives IndexOf -1, which casts to byte 0xFF; the getter then
                    // shows the last entry of Strings.All.
                    byte val = (byte) Strings.All.IndexOf(value);
                    this._hiWord = Common.TOWORD(Common.HIBYTE(this._hiWord), val);
                }
            }

            /// <summary>
            /// ImpulseUlong converts the second word through Measuring.GetTime and SetTime, while
            /// ImpulseUshort below exposes the same word raw. A write through either one replaces
            /// it.
            /// </summary>
            [XmlAttribute("Импульс"), DisplayName("Импульс"), Description("Длительность импульса реле"),
             Category("Текстовый вид")]
            public ulong ImpulseUlong
            {
                get { return Measuring.GetTime(this._loWord); }
                set { this._loWord = Measuring.SetTime(value); }
            }

            [XmlIgnore, Browsable(false)]
            public ushort ImpulseUshort
            {
                get { return this._loWord; }
                set { this._loWord = value; }
            }

            #endregion
        }

        #endregion


        #region [COutputIndicator]

        /// <summary>
        /// Four indicators × 2 words = 8 words from output-signal words 0x08..0x0F. The second
        /// word's bits 0..2 are reset flags for indication, alarm journal and system journal.
        /// </summary>
        [TypeConverter(typeof(CollectionItemsConverter))]
        public class COutputIndicator : ICollection
        {
            #region [Constants]

            /// <summary>
            /// OFFSET equals the indicator start word 0x08 in the output-signal slot. Four items of
            /// two words each make LENGTH 8.
            /// </summary>
            public const int LENGTH = 8;
            public const int COUNT = 4;
            public const int OFFSET = 8;

            #endregion

            #region [Ctor's]

            /// <summary>
            /// Starts with four zeroed indicators, so the collection is usable before any load.
            /// </summary>
            public COutputIndicator()
            {
                this.SetBuffer(new ushort[LENGTH]);
            }

            #endregion

            #region [Private fields]

            private List<OutputIndicatorItem> _indList = new List<OutputIndicatorItem>(COUNT);

            #endregion

            #region [Public members]

            [DisplayName("Количество")]
            public int Count
            {
                get
                {
                    return this._indList.Count;
                }
            }

            /// <summary>
            /// Clears the list before checking, so a wrong length leaves the collection empty. Item
            /// k comes from words 2k and 2k+1.
            /// </summary>
            public void SetBuffer(ushort[] values)
            {
                this._indList.Clear();
                if (values.Length != LENGTH)
                    throw new ArgumentOutOfRangeException("Output Indicator values", LENGTH, "Output indicator length must be 16");
                for (int i = 0; i < LENGTH; i += 2)
                {
                    this._indList.Add(new OutputIndicatorItem(values[i], values[i + 1]));
                }
            }

            /// <summary>
            /// Writes exactly COUNT items, so the list must hold at least four.
            /// </summary>
            public ushort[] ToUshort()
            {
                ushort[] values = new ushort[LENGTH];
                for (int i = 0; i < COUNT; i++)
                {
                    values[i * 2] = this._indList[i].Value[0];
                    values[i * 2 + 1] = this._indList[i].Value[1];
                }
                return values;
            }

            #endregion

            #region [INDEX]

            /// <summary>
            /// Получение структуры одного выходного индикатора
            /// </summary>
            /// <param name="i">Индекс индикатора</param>
            /// <returns>Структура выходного индикатора</returns>
            public OutputIndicatorItem this[int i]
            {
                get { return this._indList[i]; }
                set { this._indList[i] = value; }
            }

            #endregion

            #region [ICollection]
            public void Add(OutputIndicatorItem item)
            {
                this._indList.Add(item);
            }

            public void CopyTo(Array array, int index)
            {

            }

            [Browsable(false)]
            public bool IsSynchronized
            {
                get { return false; }
            }

            [Browsable(false)]
            public object SyncRoot
            {
                get { return (this); }
            }

            public IEnumerator GetEnumerator()
            {
                return this._indList.GetEnumerator();
            }

            #endregion

        }

        #endregion

        #region [OutputIndicatorItem]

        /// <summary>
        /// Uses the same first-word layout as OutputReleItem. The second word carries the three
        /// reset flags instead of an impulse time.
        /// </summary>
        public class OutputIndicatorItem
        {
            #region [Private fields]
            private ushort _hiWord;
            private ushort _loWord;
            #endregion

            #region [Ctor's]
            public OutputIndicatorItem()
            {
            }
            public OutputIndicatorItem(ushort hiWord, ushort loWord)
            {
                this.SetItem(hiWord, loWord);
            }
            #endregion

            #region [Public methods]
            /// <summary>
            /// Every indicator shows the same fixed text, so indicators are told apart only by
            /// position.
            /// </summary>
            public override string ToString()
            {
                return "Выходной индикатор";
            }
            /// <summary>
            /// Read-only copy of both words. Unlike OutputReleItem there is no setter, so replacing
            /// both words goes through SetItem.
            /// </summary>
            public ushort[] Value
            {
                get { return new ushort[] { this._hiWord, this._loWord }; }
            }
            public void SetItem(ushort hiWord, ushort loWord)
            {
                this._hiWord = hiWord;
                this._loWord = loWord;
            }

            [XmlIgnore, Browsable(false)]
            public bool IsBlinker
            {
                get
                {
                    return (this._hiWord & 0x100) != 0;
                }
                set
                {
                    if (value)
                        this._hiWord |= 0x100;
                    else
                    {
                        this._hiWord |= 0x100;
                        this._hiWord -= 0x100;
                    }
                }
            }

            [XmlAttribute("Тип"), DisplayName("Тип"), Description("Тип сигнала индикатора"), Category("Текстовый вид")]
            [TypeConverter(typeof(BlinkerTypeConverter))]
            public string Type
            {
                get { return this.IsBlinker ? "Блинкер" : "Повторитель"; }
                set
                {
                    if ("Блинкер" == value) this.IsBlinker = true;
                    else if ("Повторитель" == value) this.IsBlinker = false;
                    else throw new ArgumentException("Rele type undefined", "Type");
                }
            }

            [XmlIgnore, Browsable(false)]
            public byte SignalByte
            {
                get { return Common.LOBYTE(this._hiWord); }
                set { this._hiWord = Common.TOWORD(Common.HIBYTE(this._hiWord), value); }
            }

            [XmlAttribute("Сигнал"), DisplayName("Вид"), Description("Вид сигнала индикатора"), Category("Текстовый вид"),
             TypeConverter(typeof (AllSignalsTypeConverter))]
            public string SignalString
            {
                get
                {
                    string val = Strings.All[Strings.All.Count - 1];
                    if (Common.LOBYTE(this._hiWord) < Strings.All.Count)
                    {
                        val = Strings.All[Common.LOBYTE(this._hiWord)];
                    }
                    return val;
                }
                set
                {
                    byte val = (byte)Strings.All.IndexOf(value);
                    this._hiWord = Common.TOWORD(Common.HIBYTE(this._hiWord), val);
                }
            }

            [XmlAttribute("Индикация"), DisplayName("Сигнал индикации"), Description("Сигнал 'сброс индикации'"), Category("Текстовый вид"),
            TypeConverter(typeof(BooleanTypeConverter))]
            public bool Indication
            {
                get { return (this._loWord & 0x0001) != 0; }
                // Setting a flag touches only its own bit. Example: with the second word at
                // 0x0001, setting Alarm to true gives 0x0003, and then setting Indication to false
                // gives 0x0002.
                set { this._loWord = value ? (ushort)(this._loWord | 0x0001) : (ushort)(this._loWord & ~0x0001); }
            }

            [XmlAttribute("Авария"), DisplayName("Ж. аварий"), Description("Сигнал 'сброс журнала аварий'"), Category("Текстовый вид"),
            TypeConverter(typeof(BooleanTypeConverter))]
            public bool Alarm
            {
                get { return (this._loWord & 0x0002) != 0; }
                set { this._loWord = value ? (ushort)(this._loWord | 0x0002) : (ushort)(this._loWord & ~0x0002); }
            }

            [XmlAttribute("Система"), DisplayName("Ж. системы"), Description("Сигнал 'сброс журнала системы'"), Category("Текстовый вид"),
            TypeConverter(typeof(BooleanTypeConverter))]
            public bool System
            {
                get { return (this._loWord & 0x0004) != 0; }
                set { this._loWord = value ? (ushort)(this._loWord | 0x0004) : (ushort)(this._loWord & ~0x0004); }
            }

            #endregion

        }

        #endregion

        #region [SetTransStructConfig]
        /// <summary>
        /// Typed view over the 0x18-word automatics page: APV settings in words 0x00..0x06, АЧР in
        /// 0x08..0x0A, ЧАПВ in 0x0B..0x0D and АВР in 0x10..0x15. No property here touches words
        /// 0x07, 0x0E, 0x0F, 0x16 or 0x17, so they keep the values read from the device.
        /// </summary>
        public class CAutomatics
        {
            #region [Constants]
            public const int LENGTH = 0x18;

            #endregion

            #region [Methods]

            /// <summary>
            /// Keeps a reference, not a copy. Property setters write straight into the caller's
            /// slot array, which is why SaveAutomaticsPage needs no copy step.
            /// </summary>
            public void SetBuffer(ushort[] buffer)
            {
                this._buffer = buffer;
            }

            #endregion

            #region [Properties]

            [XmlElement("Конфигурация_АПВ")]
            [DisplayName("Конфигурация АПВ")]
            [Category("Автоматика")]
            [TypeConverter(typeof(ModeTypeConverter))]
            public string APV_Cnf
            {
                get
                {
                    // Reads only the low byte and clamps it to the last Strings.Crat entry when it
                    // is out of range.
                    byte value = Common.LOBYTE(this._buffer[0x0]);
                    if (value >= Strings.Crat.Count)
                    {
                        value = (byte)(Strings.Crat.Count - 1);
                    }
                    return Strings.Crat[value];
                }
                // Only the low byte holds the mode; the high byte is preserved.
                set { this._buffer[0x0] = Common.TOWORD(Common.HIBYTE(this._buffer[0x0]), (byte)Strings.Crat.IndexOf(value)); }
            }

            [XmlElement("Блокировка_АПВ")]
            [DisplayName("Блокировка АПВ")]
            [Description("Номер входа блокировки АПВ")]
            [Category("Автоматика")]
            [TypeConverter(typeof (LogicTypeConverter))]
            public string APV_Blocking
            {
                get
                {
                    byte value = Common.LOBYTE(this._buffer[0x01]);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (byte)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                // Unlike APV_Cnf, this setter writes the whole word, so any high byte is cleared,
                // while the getter only ever reads the low byte.
                set { this._buffer[0x01] = (ushort)Strings.Logic.IndexOf(value); }
            }

            /// <summary>
            /// Words 0x02..0x05 hold the four APV times named by the properties, each converted by
            /// Measuring.GetTime and SetTime.
            /// </summary>
            [XmlElement("Время_блокировки_АПВ")]
            [DisplayName("Время АПВ")]
            [Description("Время блокировки АПВ")]
            [Category("Автоматика")]
            public ulong APV_Time_Blocking
            {
                get { return Measuring.GetTime(this._buffer[0x02]); }
                set { this._buffer[0x02] = Measuring.SetTime(value); }
            }

            [XmlElement("Время_готовности_АПВ")]
            [DisplayName("Готовность АПВ")]
            [Description("Время готовности АПВ")]
            [Category("Автоматика")]
            public ulong APV_Time_Ready
            {
                get { return Measuring.GetTime(this._buffer[0x03]); }
                set { this._buffer[0x03] = Measuring.SetTime(value); }
            }

            [XmlElement("Время_1_крата_АПВ")]
            [DisplayName("Крат 1 АПВ")]
            [Description("Время 1крата АПВ")]
            [Category("Автоматика")]
            public ulong APV_Time_1Krat
            {
                get { return Measuring.GetTime(this._buffer[0x04]); }
                set { this._buffer[0x04] = Measuring.SetTime(value); }
            }

            [XmlElement("Время_2_крата_АПВ")]
            [DisplayName("Крат 2 АПВ")]
            [Description("Время 2крата АПВ")]
            [Category("Автоматика")]
            public ulong APV_Time_2Krat
            {
                get { return Measuring.GetTime(this._buffer[0x05]); }
                set { this._buffer[0x05] = Measuring.SetTime(value); }
            }

            [XmlElement("Запуск_АПВ_по_самоотключению")]
            [DisplayName("Самоотключение АПВ")]
            [Description("Запуск АПВ по самоотключению")]
            [Category("Автоматика")]
            public string APV_Start
            {
                get
                {
                    // Word 6 is a Strings.YesNo index, clamped to the last entry on read.
                    byte value = Common.LOBYTE(this._buffer[0x06]);
                    if (value >= Strings.YesNo.Count)
                    {
                        value = (byte)(Strings.YesNo.Count - 1);
                    }
                    return Strings.YesNo[value];
                }
                set { this._buffer[0x06] = (ushort)Strings.YesNo.IndexOf(value); }
            }

            /// <summary>
            /// АЧР uses word 0x08 for its input, 0x09 for its blocking input and 0x0A for its
            /// delay. ЧАПВ repeats the same pattern in words 0x0B..0x0D.
            /// </summary>
            [XmlElement("Вход_АЧР")]
            [DisplayName("Номер входа АЧР")]
            [Category("Автоматика")]
            [TypeConverter(typeof (LogicTypeConverter))]
            public string ACR_Entry
            {
                get
                {
                    byte value = Common.LOBYTE(this._buffer[0x08]);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (byte)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                set { this._buffer[0x08] = (ushort)Strings.Logic.IndexOf(value); }
            }

            [XmlElement("Блокировка_АЧР")]
            [DisplayName("Блокировка АЧР")]
            [Description("Номер входа блокировки АЧР")]
            [Category("Автоматика")]
            [TypeConverter(typeof (LogicTypeConverter))]
            public string ACR_Blocking
            {
                get
                {
                    byte value = Common.LOBYTE(this._buffer[0x9]);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (byte)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                set { this._buffer[0x09] = (ushort)Strings.Logic.IndexOf(value); }
            }

            [XmlElement("Выдержка АЧР")]
            [DisplayName("Выдержка АЧР")]
            [Category("Автоматика")]
            public ulong ACR_Time
            {
                get { return Measuring.GetTime(this._buffer[0x0A]); }
                set { this._buffer[0x0A] = Measuring.SetTime(value); }
            }

            [XmlElement("Вход_ЧАПВ")]
            [DisplayName("Номер входа ЧАПВ")]
            [Category("Автоматика")]
            [TypeConverter(typeof (LogicTypeConverter))]
            public string CAPV_Entry
            {
                get
                {
                    byte value = Common.LOBYTE(this._buffer[0x0B]);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (byte)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                set { this._buffer[0x0B] = (ushort)Strings.Logic.IndexOf(value); }
            }

            [XmlElement("Блокировка_ЧАПВ")]
            [DisplayName("Блокировка ЧАПВ")]
            [Description("Номер входа блокировки ЧАПВ")]
            [Category("Автоматика")]
            [TypeConverter(typeof (LogicTypeConverter))]
            public string CAPV_Blocking
            {
                get
                {
                    byte value = Common.LOBYTE(this._buffer[0x0C]);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (byte)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                set { this._buffer[0x0C] = (ushort)Strings.Logic.IndexOf(value); }
            }

            [XmlElement("Выдержка ЧАПВ")]
            [DisplayName("Выдержка ЧАПВ")]
            [Category("Автоматика")]
            public ulong CAPV_Time
            {
                get { return Measuring.GetTime(this._buffer[0x0D]); }
                set { this._buffer[0x0D] = Measuring.SetTime(value); }
            }

            [XmlElement("Запуск_АВР")]
            [DisplayName("Запуск АВР")]
            [Category("Автоматика")]
            [TypeConverter(typeof (LogicTypeConverter))]
            public string AVR_StartNumber
            {
                get
                {
                    // INPUT_LOGIC_OFFSET here is buffer word 0x10. The AVR fields use words 0x10,
                    // 0x11, 0x12, 0x13, 0x14 and 0x15.
                    byte value = Common.LOBYTE(_buffer[INPUT_LOGIC_OFFSET]);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (byte)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                set { this._buffer[INPUT_LOGIC_OFFSET] = (ushort)Strings.Logic.IndexOf(value); }
            }

            [XmlElement("Блокировка_АВР")]
            [DisplayName("Блокировка АВР")]
            [Description("Номер входа блокировки АВР")]
            [Category("Автоматика")]
            [TypeConverter(typeof (LogicTypeConverter))]
            public string AVR_Blocking
            {
                get
                {
                    byte value = Common.LOBYTE(this._buffer[0x12]);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (byte)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                set { this._buffer[0x12] = (ushort)Strings.Logic.IndexOf(value); }
            }

            [XmlElement("Время_запуска_АВР")]
            [DisplayName("Выдержка запуска АВР")]
            [Category("Автоматика")]
            public ulong AVR_StartTime
            {
                get { return Measuring.GetTime(this._buffer[0x11]); }
                set { this._buffer[0x11] = Measuring.SetTime(value); }
            }

            [XmlElement("Возврат_АВР")]
            [DisplayName("Возврат АВР")]
            [Description("Номер входа возврата АВР")]
            [Category("Автоматика")]
            [TypeConverter(typeof (LogicTypeConverter))]
            public string AVR_ReturnNumber
            {
                get
                {
                    byte value = Common.LOBYTE(this._buffer[0x13]);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (byte)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                set { this._buffer[0x13] = (ushort)Strings.Logic.IndexOf(value); }
            }

            [XmlElement("Выдержка_возврата_АВР")]
            [DisplayName("Выдержка возврата АВР")]
            [Category("Автоматика")]
            public ulong AVR_ReturnTime
            {
                get { return Measuring.GetTime(this._buffer[0x14]); }
                set { this._buffer[0x14] = Measuring.SetTime(value); }
            }

            [XmlElement("Задержка_отключения_АВР")]
            [DisplayName("Задержка отключения АВР")]
            [Category("Автоматика")]
            public ulong AVR_OffTime
            {
                get { return Measuring.GetTime(this._buffer[0x15]); }
                set { this._buffer[0x15] = Measuring.SetTime(value); }
            }

            #endregion

            #region [Private fields]

            /// <summary>
            /// Until SetBuffer is called, this is a private zeroed array, so edits land nowhere
            /// that the device or the serializer reads.
            /// </summary>
            private ushort[] _buffer = new ushort[LENGTH];

            #endregion
        }
        #endregion

        #region [ExternalDefenses]

        /// <summary>
        /// Eight external defenses × 4 words = 32 (0x20) words per setting group.
        /// </summary>
        [TypeConverter(typeof(CollectionItemsConverter))]
        public class CExternalDefenses : ICollection
        {
            #region [Constants]
            /// <summary>
            /// LENGTH is COUNT defenses times ExternalDefenseItem.LENGTH words.
            /// </summary>
            public const int LENGTH = 0x20;
            public const int COUNT = 8;
            #endregion

            #region [ICollection]
            public void Add(ExternalDefenseItem item)
            {
                this._defenseList.Add(item);
            }

            public void CopyTo(Array array, int index)
            {

            }

            [Browsable(false)]
            public bool IsSynchronized
            {
                get { return false; }
            }

            [Browsable(false)]
            public object SyncRoot
            {
                get { return (this); }
            }

            public IEnumerator GetEnumerator()
            {
                return this._defenseList.GetEnumerator();
            }

            #endregion

            #region [Private fields]
            List<ExternalDefenseItem> _defenseList = new List<ExternalDefenseItem>(COUNT); 
            #endregion

            #region [Ctor's]

            /// <summary>
            /// Структура для внешних защит
            /// </summary>
            public CExternalDefenses()
            {
                // Starts with eight zeroed defenses, so the collection is usable before any load.
                this.SetBuffer(new ushort[LENGTH]);
            }

            #endregion

            #region [Public members]

            public void SetBuffer(ushort[] buffer)
            {
                this._defenseList.Clear();
                if (buffer.Length != LENGTH)
                    throw new ArgumentOutOfRangeException("External defense values", LENGTH,
                        "External defense length must be 48");

                // Each item gets its own 4-word copy, so items do not alias the slot. Edits must
                // be copied back with ToUshort before saving or serializing.
                for (int i = 0; i < LENGTH; i += 4)
                {
                    ushort[] temp = new ushort[4];
                    Array.ConstrainedCopy(buffer, i, temp, 0, 4);
                    this._defenseList.Add(new ExternalDefenseItem(temp));
                }
                // Names are assigned from position only, "ВЗ - 1" for item 0 through "ВЗ - 8" for
                // item 7. They are not stored in the words.
                for (int i = 0; i < COUNT; i++)
                {
                    this[i].Name = "ВЗ - " + (i + 1);
                }
            }

            [DisplayName("Количество")]
            public int Count
            {
                get
                {
                    return this._defenseList.Count;
                }
            }
            
            /// <summary>
            /// Item i lands at words 4i..4i+3. Example: item 2 fills words 8..11.
            /// </summary>
            public ushort[] ToUshort()
            {
                ushort[] values = new ushort[LENGTH];
                for (int i = 0; i < Count; i++)
                {
                    Array.ConstrainedCopy(this._defenseList[i].Values, 0, values, i*4, ExternalDefenseItem.LENGTH);
                }
                return values;
            }

            /// <summary>
            /// Получение структуры одной внешней защиты
            /// </summary>
            /// <param name="i">Индекс защиты</param>
            /// <returns>Структура внешней защиты</returns>
            public  ExternalDefenseItem this[int i]
            {
                get { return this._defenseList[i]; }
                set { this._defenseList[i] = value; }
            }

            #endregion
        }

        #endregion

        #region [ExternalDefenseItem]

        /// <summary>
        /// One external defense in four words: word 0 holds the mode and the APV and UROV flags,
        /// word 1 the trigger input, word 2 the blocking input, and word 3 the delay time.
        /// </summary>
        public class ExternalDefenseItem
        {
            #region [Constants]
            public const int LENGTH = 4; 
            #endregion

            #region [Private fields]

            private string _name;
            private ushort[] _values = new ushort[LENGTH];

            #endregion

            #region [Ctor's]

            public ExternalDefenseItem() { }

            public ExternalDefenseItem(ushort[] buffer)
            {
                this.SetItem(buffer);
            }

            #endregion

            #region [Public members]

            public override string ToString()
            {
                return "Внешняя защита";
            }

            public string Name
            {
                get { return this._name; }
                set { this._name = value; }
            }

            /// <summary>
            /// Values returns the live array, so writes into its elements change the item directly.
            /// The setter requires exactly four words.
            /// </summary>
            public ushort[] Values
            {
                get { return this._values; }
                set { this.SetItem(value); }
            }
            
            public void SetItem(ushort[] buffer)
            {
                if (buffer.Length != LENGTH)
                    throw new ArgumentOutOfRangeException("External defense item value", LENGTH,
                        "External defense item length must be 6");
                // Keeps the array it is given without copying, so a caller that keeps that array
                // shares it with the item.
                this._values = buffer;
            }

            [XmlAttribute("Режим"), DisplayName("Режим"), Description("Режим работы защиты"), Category("Текстовый вид")
            , TypeConverter(typeof(ModeTypeConverter))]
            public string Mode
            {
                get
                {
                    // The mode lives in bits 0..3 of word 0, APV in bit 14 and UROV in bit 15. The
                    // remaining bits are kept by SetBits/SetBit.
                    byte val = (byte)(Common.LOBYTE(this._values[0]) & 0x0F);
                    if (val >= Strings.Modes2.Count)
                    {
                        val = (byte)(Strings.Modes2.Count - 1);
                    }
                    return Strings.Modes2[val];
                }
                set { this._values[0] = Common.SetBits(this._values[0], (ushort)Strings.Modes2.IndexOf(value), 0, 1, 2, 3); }
            }

            //Блокировка: Выбор номера входного логического сигнала блокировки ВЗ.
            [XmlAttribute("Блокировка_номер"), DisplayName("Номер блокировки"),
             Description("Номер входа блокировки ВЗ"), Category("Текстовый вид"),
             TypeConverter(typeof(ExternalDefensesTypeConverter))]
            public string BlockingNumber
            {
                get
                {
                    // Reads the low byte of word 2, with the usual clamp to the last Strings.Logic
                    // entry.
                    ushort val = (ushort)(this._values[2] & 0xFF);
                    if (val >= Strings.Logic.Count)
                    {
                        val = (ushort)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[val];
                }
                // Writes the whole word, so anything stored above the low byte of word 2 is
                // cleared.
                set { this._values[2] = (ushort)Strings.Logic.IndexOf(value); }
            }

            [XmlAttribute("Вход"), DisplayName("Вход"),
             Description("Номер входа срабатывания ВЗ"), Category("Текстовый вид"),
             TypeConverter(typeof(ExternalDefensesTypeConverter))]
            public string Entry
            {
                // Entry uses Strings.ExternalDefense, a different list from the blocking input,
                // and like BlockingNumber its setter writes the whole of word 1.
                get
                {
                    ushort val = (ushort)(this._values[1] & 0xFF);
                    if (val >= Strings.ExternalDefense.Count)
                    {
                        val = (ushort)(Strings.ExternalDefense.Count - 1);
                    }
                    return Strings.ExternalDefense[val];
                }
                set { this._values[1] = (ushort)Strings.ExternalDefense.IndexOf(value); }
            }
            

            [XmlAttribute("Срабатывание_время"), DisplayName("Время срабатывания"),
             Description("Выдержка времени срабатывания ВЗ"), Category("Текстовый вид")]
            public ulong WorkingTime
            {
                get { return Measuring.GetTime(this._values[3]); }
                set { this._values[3] = Measuring.SetTime(value); }
            }

            [XmlAttribute("АПВ"), DisplayName("АПВ"), Category("Текстовый вид"),
            TypeConverter(typeof (BooleanTypeConverter))]
            public bool APV
            {
                get { return Common.GetBit(this._values[0], 14); }
                set { this._values[0] = Common.SetBit(this._values[0], 14, value); }
            }
            [XmlAttribute("УРОВ"), DisplayName("УРОВ"), Category("Текстовый вид"),
            TypeConverter(typeof(BooleanTypeConverter))]
            public bool UROV
            {
                get { return Common.GetBit(this._values[0], 15); }
                set { this._values[0] = Common.SetBit(this._values[0], 15, value); }
            }

            #endregion
        }

        #endregion

        #region [TokDefenses]

        /// <summary>
        /// Eight current defenses × 8 words = 64 words. The order is fixed: 4 phase stages, 2
        /// zero-sequence, 2 negative-sequence.
        /// </summary>
        [TypeConverter(typeof(CollectionItemsConverter))]
        public class CTokDefenses : ICollection
        {
            #region [Constants]

            /// <summary>
            /// LENGTH is COUNT items of TokDefenseItem.LENGTH words each.
            /// </summary>
            public const int LENGTH = 64;
            public const int COUNT = 8;
            #endregion

            #region [Ctor's]

            /// <summary>
            /// Building from 64 zeroed words also assigns the names and kind flags, so a fresh
            /// collection already has eight correctly typed stages.
            /// </summary>
            public CTokDefenses()
            {
                this.SetBuffer(new ushort[LENGTH]);
            }
            #endregion
            #region [Public members]
            [DisplayName("Количество")]
            public int Count
            {
                get
                {
                    return this._items.Count;
                }
            }


            /// <summary>
            /// Получение одной токовой DataMemeber
            /// </summary>
            /// <param name="i">индекс DataMemeber</param>
            /// <returns>Структура DataMemeber</returns>
            public TokDefenseItem this[int i]
            {
                get { return this._items[i]; }
                set { this._items[i] = value; }
            }

            //Установка буффера для токовых защит
            public void SetBuffer(ushort[] buffer)
            {
                this._items.Clear();
                // The item count follows buffer.Length / 8 with no length check. The naming below
                // needs at least 8 items, so a buffer shorter than 64 words throws, and a trailing
                // partial item throws in ConstrainedCopy.
                for (int i = 0; i < buffer.Length; i += 8)
                {
                    ushort[] struct_buffer = new ushort[8];
                    Array.ConstrainedCopy(buffer, i, struct_buffer, 0, 8);
                    this._items.Add(new TokDefenseItem(struct_buffer));
                }
                // The IsI/IsI0/IsI2 flags decide which signal list and feature rules apply; they
                // are set only here, from position.
                this._items[0].Name = "I>";
                this._items[0].IsI = true;
                this._items[1].Name = "I>>";
                this._items[1].IsI = true;
                this._items[2].Name = "I>>>";
                this._items[2].IsI = true;
                this._items[3].Name = "I>>>>";
                this._items[3].IsI = true;
                this._items[4].Name = "I0>";
                this._items[4].IsI0 = true;
                this._items[5].Name = "I0>>";
                this._items[5].IsI0 = true;

                this._items[6].Name = "I2>";
                this._items[6].IsI2 = true;
                this._items[7].Name = "I2>>";
                this._items[7].IsI2 = true;
            }
            /// <summary>
            /// Item i lands at words 8i..8i+7. Example: item 5, I0&gt;&gt;, fills words 40..47.
            /// </summary>
            public ushort[] ToUshort()
            {
                ushort[] values = new ushort[LENGTH];
                for (int i = 0; i < CTokDefenses.COUNT; i++)
                {
                    Array.ConstrainedCopy(this._items[i].Values, 0, values, i * 8, 8);
                }
                return values;
            }
            #endregion

            #region [ICollection]

            public void Add(TokDefenseItem item)
            {
                this._items.Add(item);
            }

            public void CopyTo(Array array, int index)
            {

            }

            [Browsable(false)]
            public bool IsSynchronized
            {
                get { return false; }
            }

            [Browsable(false)]
            public object SyncRoot
            {
                get { return (this); }
            }

            public IEnumerator GetEnumerator()
            {
                return this._items.GetEnumerator();
            }

            #endregion

            #region [Private fields]
            private List<TokDefenseItem> _items = new List<TokDefenseItem>(12);
            #endregion
        }

        #endregion

        #region [TokDefenseItem]

        /// <summary>
        /// One current stage in eight words. Word 0 holds the mode in bits 0..3, the signal kind in
        /// bits 4..5, the characteristic in bit 12, speed-up in bit 13, APV in bit 14 and UROV in
        /// bit 15. Word 1 is the blocking input, word 2 the pickup setting, word 3 the delay or
        /// coefficient, and word 4 the speed-up delay. No property reads words 5..7, so they keep
        /// what was loaded.
        /// </summary>
        public class TokDefenseItem
        {
            #region [Constants]
            public const int LENGTH = 8;
            private string _name;

            #endregion

            #region [IsI]
            [XmlIgnore,Browsable(false)]
            public bool IsI2
            {
                get { return this._isI2; }
                set { this._isI2 = value; }
            }
            [XmlIgnore, Browsable(false)]
            public bool IsI0
            {
                get { return this._isI0; }
                set { this._isI0 = value; }
            }
            [XmlIgnore,Browsable(false)]
            public bool IsI
            {
                get { return this._isI; }
                set { this._isI = value; }
            }
            /// <summary>
            /// All three flags start false, so an item built outside CTokDefenses.SetBuffer has an
            /// empty Signal and shows the fixed characteristic text.
            /// </summary>
            private bool _isI = false;
            private bool _isI0 = false;
            private bool _isI2 = false;
            #endregion

            #region [Private fields]
            private ushort[] _values = new ushort[LENGTH];
            #endregion

            #region [Ctor's]

            public TokDefenseItem()
            {
            }
            public TokDefenseItem(ushort[] buffer)
            {
                this.SetItem(buffer);
            }
            #endregion

            #region [Public members]
            [XmlIgnore,Browsable(false)]
            public string Name
            {
                get { return this._name; }
                set { this._name = value; }
            }
            /// <summary>
            /// Stores the array without copying; CTokDefenses.SetBuffer passes a fresh eight-word
            /// array for each item.
            /// </summary>
            public void SetItem(ushort[] buffer)
            {
                if (buffer.Length != LENGTH)
                    throw new ArgumentOutOfRangeException("Tok defense increase1 item value", LENGTH,
                        "Tok defense increase1 item length must be 6");
                this._values = buffer;
            }
            public ushort[] Values
            {
                get { return this._values; }
                set { this.SetItem(value); }
            }
            [XmlAttribute("Режим"), DisplayName("Режим"), Description("Режим работы защиты"), Category("Текстовый вид")
            , TypeConverter(typeof(ModeTypeConverter))]
            public string Mode
            {
                get
                {
                    byte val = (byte)(Common.LOBYTE(this._values[0]) & 0x0F);
                    if (val >= Strings.Modes.Count)
                    {
                        val = (byte)(Strings.Modes.Count - 1);
                    }
                    return Strings.Modes[val];
                }
                // SetBits places the Strings.Modes index into bits 0..3, the same bits the getter
                // masks with 0x0F.
                set { this._values[0] = Common.SetBits(this._values[0], (ushort)Strings.Modes.IndexOf(value), 0, 1, 2, 3); }
            }

            /// <summary>
            /// Reads the low byte of word 1, while the setter writes the whole word.
            /// </summary>
            [XmlAttribute("Блокировка_номер"), DisplayName("Блокировка номер"), Description("Номер входа блокировки"),
             Category("Текстовый вид"), TypeConverter(typeof(LogicTypeConverter))]
            public string BlockingNumber
            {
                get
                {
                    ushort value = (ushort)(this._values[1] & 0xFF);
                    if (value >= Strings.Logic.Count)
                    {
                        value = (ushort)(Strings.Logic.Count - 1);
                    }
                    return Strings.Logic[value];
                }
                set { this._values[1] = (ushort)Strings.Logic.IndexOf(value); }
            }

            /// <summary>
            /// The signal kind comes from two bits, so the index is 0..3 and only the upper clamp
            /// is needed. An index past the end of the list returns its last entry.
            /// </summary>
            private static string GetStringDataValue(int index,List<string> stringList)
            {
                if (index >= stringList.Count)
                {
                    index = stringList.Count - 1;
                }
                return stringList[index];
            }

            [XmlAttribute("Тип сигнала"), Browsable(false)]
            public  string Signal
            {
                get
                {
                    string value = "";
                    // The signal kind is bits 4..5 of word 0, shifted down to 0..3. An item with
                    // no kind flag returns an empty string, and its setter does nothing.
                    int val = (Common.GetBits(this._values[0], 4, 5) >> 4);
                    if (this.IsI)
                    {
                        value = GetStringDataValue(val, Strings.TokSignalI);
                    }                                          
                    else if(this.IsI0)
                    {
                        value = GetStringDataValue(val, Strings.TokSignalI0);
                    }
                    else if (this.IsI2)
                    {
                        value = GetStringDataValue(val, Strings.TokSignalI2);
                    }
                    return value;
                }
                set
                {
                    if (this.IsI)
                    {
                        this._values[0] = Common.SetBits(this._values[0], (ushort)(Strings.TokSignalI.IndexOf(value)), 4, 5);
                    }
                    else if (this.IsI0)
                    {
                        this._values[0] = Common.SetBits(this._values[0], (ushort)(Strings.TokSignalI0.IndexOf(value)), 4, 5);
                    }
                    else if(this.IsI2)
                    { 

                        this._values[0] = Common.SetBits(this._values[0], (ushort)(Strings.TokSignalI2.IndexOf(value)), 4, 5);
                    }
                }
            }

            /// <summary>
            /// Word 2 uses coefficient K_4001 in both directions, so a value round-trips through
            /// the same scaling; MaxTok in the input slot uses K_4000.
            /// </summary>
            [XmlAttribute("Срабатывание_уставка"), DisplayName("Срабатывание уставка"), Description("Уставка срабатывания"),
             Category("Текстовый вид")]
            public double WorkConstraint
            {
                get { return Measuring.GetConstraint(this._values[2], ConstraintKoefficient.K_4001); }
                set { this._values[2] = Measuring.SetConstraint(value, ConstraintKoefficient.K_4001); }
            }
            [XmlAttribute("Характеристика"), DisplayName("Характеристика"), Category("Текстовый вид"),
             TypeConverter(typeof(FeatureTypeConverter))]
             public string Feature
            {
                get
                {
                    string feature;
                    if (this.IsI)
                    {
                        // Only phase stages have a selectable characteristic, in bit 12. For the
                        // others the setter forces bit 12 to 0.
                        feature = Common.GetBit(this._values[0], 12) ? Strings.FeatureI[1] : Strings.FeatureI[0];
                    }
                    else
                    {
                        feature = "Независимая";
                    }
                    return feature;
                }
                // For stages that are not phase stages, any assigned text clears bit 12, and the
                // getter keeps returning "Независимая".
                set
                {
                    if (this.IsI)
                    {
                        this._values[0] = Common.SetBits(this._values[0], (ushort)Strings.FeatureI.IndexOf(value), 12);
                    }
                    else
                    {
                        this._values[0] = Common.SetBits(this._values[0], 0, 12);
                    }
                }
            }

            [XmlAttribute("Выдержка"), DisplayName("Выдержка"),
             Category("Текстовый вид")]
            public ulong WorkTime
            {
                get { return Measuring.GetTime(this._values[3]); }
                set { this._values[3] = Measuring.SetTime(value); }
            }
            [XmlAttribute("Коэффициент"),DisplayName("Коэффициент"),
             Category("Текстовый вид")]
            public ushort Koefficient
            {
                // Koefficient and WorkTime share word 3: one is the raw word and the other the
                // same word decoded as time. Setting either overwrites the other.
                get { return (this._values[3]); }
                set { this._values[3] = value; }
            }
            [XmlAttribute("АПВ"),DisplayName("АПВ"),Category("Текстовый вид"),
            TypeConverter(typeof(BooleanTypeConverter))]
            public bool APV
            {
                get { return Common.GetBit(this._values[0], 14); }
                set { this._values[0] = Common.SetBit(this._values[0], 14, value); }
            }

            [XmlAttribute("УРОВ"), DisplayName("УРОВ"), Category("Текстовый вид")
                , TypeConverter(typeof(BooleanTypeConverter))]
            public bool UROV
            {
                get { return Common.GetBit(this._values[0], 15); }
                set { this._values[0] = Common.SetBit(this._values[0], 15, value); }
            }

            /// <summary>
            /// Speed-up enable is bit 13 of word 0, between the characteristic bit 12 and the APV
            /// bit 14.
            /// </summary>
            [XmlAttribute("Ускорение"), DisplayName("Ускорение"), Category("Текстовый вид")
                , TypeConverter(typeof(BooleanTypeConverter))]
            public bool Speedup
            {
                get { return Common.GetBit(this._values[0], 13); }
                set { this._values[0] = Common.SetBit(this._values[0], 13, value); }
            }

            [XmlAttribute("Ускорение_время"), DisplayName("Ускорение время"), Description("Выдержка времени ускорения"),
             Category("Текстовый вид")]
            public ulong SpeedupTime
            {
                // Word 4 holds the speed-up delay; speed-up enable is bit 13 of word 0.
                get { return Measuring.GetTime(this._values[4]); }
                set { this._values[4] = Measuring.SetTime(value); }
            }

            #endregion
        }

        #endregion
        #endregion [Classes]

        #region [AlarmRecord]

        /// <summary>
        /// One decoded record of the chained journal, with every field already formatted as text by
        /// CreateMessage.
        /// </summary>
        public struct AlarmRecord
        {
            public string time;
            public string msg;
            public string code;
            public string type_value;
            public string Ia, Ib, Ic, Io, Ig, I0, I1, I2;
            public string inSignals1;
            public string inSignals2;
        }
        #endregion
    }
    
    #endregion [Device]
}

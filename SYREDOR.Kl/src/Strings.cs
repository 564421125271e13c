/*
 * Loads the unit's display text tables from the file stringsKL27.txt into static lists and
 * int-keyed dictionaries, which the rest of the program reads through static properties. The file
 * is a chain of sections read in one fixed order. Each section is a line holding a count, followed
 * by that many lines; the dictionary sections hold key;text lines. Init must run before any table
 * is read, because every field stays null until then, and KlDevice calls it from its Modbus
 * constructor. Each call replaces all tables with new ones, and a failure part way keeps what was
 * loaded before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SYREDOR.Kl
{
    public class Strings
    {
        #region readFix

        /// <summary>
        /// ReadFix is a plain list of lines. The five dictionaries map a numeric code from the file
        /// to its text.
        /// </summary>
        private static List<string> _readFix;
        private static Dictionary<int, string> _isStart;
        private static Dictionary<int, string> _releyIndChar;
        private static Dictionary<int, string> _analogIndicator;
        private static Dictionary<int, string> _clockProblem;
        private static Dictionary<int, string> _analogInputError;

        /// <summary>
        /// Each property returns the live static object, so a caller that keeps a reference across
        /// a later Init call keeps reading the old table.
        /// </summary>
        public static List<string> ReadFix
        {
            get { return _readFix; }
        }

        public static Dictionary<int, string> IsStart
        {
            get { return _isStart; }
        }

        /// <summary>
        /// The only table with a setter. An assignment replaces the dictionary for all readers
        /// until the next Init creates a new one.
        /// </summary>
        public static Dictionary<int, string> ReleyIndChar
        {
            get { return _releyIndChar; }
            set { _releyIndChar = value; }
        }

        public static Dictionary<int, string> AnalogIndicator
        {
            get { return _analogIndicator; }
        }

        public static Dictionary<int, string> ClockProblem
        {
            get { return _clockProblem; }
        }

        public static Dictionary<int, string> AnalogInputError
        {
            get { return _analogInputError; }
        }

        #endregion

        #region SYSTEMJOURNAL

        /// <summary>
        /// SystemJournal and SysJournalMessages are separate sections of the file; the system
        /// journal record decoder reads SysJournalMessages.
        /// </summary>
        public static List<string> SystemJournal
        {
            get { return _systemjournal; }
        }

        private static List<string> _systemjournal;

        /// <summary>
        /// Indexed by the raw message word of a system journal record, so it needs an entry for
        /// every message number the unit writes. A missing entry makes JournalRecord.Message throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static List<string> SysJournalMessages
        {
            get { return _sysjournalmessages; }
        }

        private static List<string> _sysjournalmessages;

        public static List<string> HardwareModification
        {
            get { return _HardwareModification; }
        }

        private static List<string> _HardwareModification;

        public static List<string> BUILD
        {
            get { return _build; }
        }

        private static List<string> _build;

        public static List<string> HWVersion
        {
            get { return _hwversion; }
        }

        private static List<string> _hwversion;

        /// <summary>
        /// Indexed by bit 0 of a system journal record's type word, so that decoder reaches only
        /// entries 0 and 1.
        /// </summary>
        public static List<string> SysJournalTypes
        {
            get { return _sysjournaltypes; }
        }

        private static List<string> _sysjournaltypes;

        #endregion

        public static List<string> Modes
        {
            get { return _modes; }
        }

        private static List<string> _modes;

        public static List<string> LogicState
        {
            get { return _logicstate; }
        }

        private static List<string> _logicstate;

        public static List<string> OutputLogicSignals
        {
            get { return _outputlogicsignals; }
        }

        private static List<string> _outputlogicsignals;

        public static List<string> ExternalDefences
        {
            get { return _externalDefences; }
        }

        private static List<string> _externalDefences;

        public static List<string> OutputK
        {
            get { return _outputk; }
        }

        private static List<string> _outputk;

        public static List<string> OutputIndicator
        {
            get { return _outputindicator; }
        }

        private static List<string> _outputindicator;

        public static List<string> TT
        {
            get { return _tt; }
        }

        private static List<string> _tt;

        public static List<string> Switch
        {
            get { return _switch; }
        }

        private static List<string> _switch;

        public static List<string> VLS
        {
            get { return _vls; }
        }

        private static List<string> _vls;

        public static List<string> KL
        {
            get { return _kl; }
        }

        private static List<string> _kl;

        public static List<string> LogicSignals
        {
            get { return _logicsignals; }
        }

        private static List<string> _logicsignals;

        public static List<string> Logic
        {
            get { return _logic; }
        }

        private static List<string> _logic;

        public static List<string> AlarmJournal
        {
            get { return _alarmjournal; }
        }

        private static List<string> _alarmjournal;

        public static List<string> Times
        {
            get { return _times; }
        }

        private static List<string> _times;

        public static List<string> YearsOfTheFoundation
        {
            get { return _yearsOfTheFoundation; }
        }

        private static List<string> _yearsOfTheFoundation;

        public static List<string> SpecialType
        {
            get { return _specialType; }
        }

        private static List<string> _specialType;

        public static List<string> OnOff
        {
            get { return _onoff; }
        }

        private static List<string> _onoff;

        public static List<string> ModeLight
        {
            get { return _modeLight; }
        }

        private static List<string> _modeLight;

        public static List<string> DefensesSignalsKL
        {
            get { return _defensessignalskl; }
        }

        private static List<string> _defensessignalskl;

        public static List<string> DefensesSignalsKLNpow
        {
            get { return _defensessignalsklNPOW; }
        }

        private static List<string> _defensessignalsklNPOW;

        public static List<string> Discrets
        {
            get { return _discrets; }
        }

        private static List<string> _discrets;

        public static List<string> Connections
        {
            get { return _connections; }
        }

        private static List<string> _connections;

        public static List<string> Module3
        {
            get { return _mod3; }
        }

        private static List<string> _mod3;

        public static List<string> RomError
        {
            get { return _romerror; }
        }

        private static List<string> _romerror;

        /// <summary>
        /// The ninth section of the file, read right after SystemJournal. An empty Hardware table
        /// is one of the two conditions Init reports to the user.
        /// </summary>
        public static List<string> Hardware
        {
            get { return _hardware; }
        }

        private static List<string> _hardware;

        public static List<string> OutputLogicSignalsNls
        {
            get { return _outputlogicsignalsNLS; }
        }

        private static List<string> _outputlogicsignalsNLS;

        public static List<string> KLConstraints
        {
            get { return _klconstraints; }
        }

        private static List<string> _klconstraints;

        public static List<string> OscFix
        {
            get { return _oscfix; }
        }

        private static List<string> _oscfix;

        public static List<string> OscFix2
        {
            get { return _oscfix2; }
        }

        private static List<string> _oscfix2;

        public static List<string> Lights
        {
            get { return _lights; }
        }

        private static List<string> _lights;

        public static List<string> AlarmState
        {
            get { return _alarmState; }
        }

        private static List<string> _alarmState;

        public static List<string> ExternalDefensesSignals
        {
            get { return _externalDefensesSignals; }
        }

        private static List<string> _externalDefensesSignals;

        #region [Загрузка]
        /// <summary>
        /// Reads nothing from the file and only gives HardwareModification a new empty list.
        /// </summary>
        private static void LoadVersion()
        {
            _HardwareModification = new List<string>();
        }

        /// <summary>
        /// Walks the lines with a single cursor j, section by section in file order. For each
        /// section it reads a count line, then consumes exactly that many entry lines.
        /// </summary>
        public static void Init()
        {
            // Created first, but filled from the next-to-last section of the file.
            _alarmState = new List<string>();

            #region [readFix]

            // The capacities are only initial sizes, so a dictionary section with more key;text
            // lines still loads.
            _readFix = new List<string>();
            _isStart = new Dictionary<int, string>(2);
            _releyIndChar = new Dictionary<int, string>(3);
            _analogIndicator = new Dictionary<int, string>(2);
            _clockProblem = new Dictionary<int, string>(2);
            _analogInputError = new Dictionary<int, string>(2);

            #endregion

            #region SYSTEMJOURNAL

            _sysjournalmessages = new List<string>();
            _HardwareModification = new List<string>();
            _build = new List<string>();
            _hwversion = new List<string>();
            _systemjournal = new List<string>();
            _sysjournaltypes = new List<string>();

            #endregion

            _lights = new List<string>();
            _modes = new List<string>();
            _logicstate = new List<string>();
            _outputlogicsignals = new List<string>();
            _externalDefences = new List<string>();
            _outputk = new List<string>();
            _outputindicator = new List<string>();
            _tt = new List<string>();
            _switch = new List<string>();
            _vls = new List<string>();
            _kl = new List<string>();
            _logicsignals = new List<string>();
            _logic = new List<string>();
            _alarmjournal = new List<string>();
            _times = new List<string>();
            _yearsOfTheFoundation = new List<string>();
            _specialType = new List<string>();
            _onoff = new List<string>();
            _modeLight = new List<string>();
            _defensessignalskl = new List<string>();
            _defensessignalsklNPOW = new List<string>();
            _discrets = new List<string>();
            _connections = new List<string>();
            _mod3 = new List<string>();
            _romerror = new List<string>();
            _hardware = new List<string>();
            _outputlogicsignalsNLS = new List<string>();
            _klconstraints = new List<string>();
            _oscfix = new List<string>();
            _oscfix2 = new List<string>();
            _externalDefensesSignals = new List<string>();

            // Any exception from here to the end of the block stops loading at that point. Causes
            // include a missing file, a count line that is not an integer, fewer lines than a
            // count claims, a line with no semicolon, or a repeated dictionary key. Tables after
            // the failing section stay empty, while earlier ones keep their entries.
            try
            {
                // The relative name is resolved against the process's current directory.
                string[] listfile = File.ReadAllLines("stringsKL27.txt");
                int j = 0;
                Int32 max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    ReadFix.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    string[] vs = listfile[j].Split(';');
                    // Dictionary.Add throws on a repeated key, which ends the loading of this
                    // section and every later one.
                    IsStart.Add(Convert.ToInt32(vs[0]), vs[1]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    string[] vs = listfile[j].Split(';');
                    ReleyIndChar.Add(Convert.ToInt32(vs[0]), vs[1]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    string[] vs = listfile[j].Split(';');
                    AnalogIndicator.Add(Convert.ToInt32(vs[0]), vs[1]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    string[] vs = listfile[j].Split(';');
                    ClockProblem.Add(Convert.ToInt32(vs[0]), vs[1]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    string[] vs = listfile[j].Split(';');
                    AnalogInputError.Add(Convert.ToInt32(vs[0]), vs[1]);
                }

                // From here on every section is a plain list: SysJournalMessages, SystemJournal,
                // Hardware, SysJournalTypes and HWVersion, in that order.
                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _sysjournalmessages.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _systemjournal.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _hardware.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _sysjournaltypes.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _hwversion.Add(listfile[j]);
                }

                // Consumes no lines, so the BUILD count is read from the line right after the last
                // HWVersion entry.
                LoadVersion();

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _build.Add(listfile[j]);
                }

                // The sections from Modes to ExternalDefensesSignals follow the order of the
                // statements below, which differs from the property order above. For example,
                // Lights is read after AlarmJournal and before Times.
                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _modes.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _logicstate.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _outputlogicsignals.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _externalDefences.Add(listfile[j]);
                }


                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _outputk.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _outputindicator.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _tt.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _switch.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _vls.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _kl.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _logicsignals.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _logic.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _alarmjournal.Add(listfile[j]);
                }

                // Lights sits here in the file, between AlarmJournal and Times. Moving this block
                // shifts every later section.
                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _lights.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _times.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _yearsOfTheFoundation.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _specialType.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _onoff.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _modeLight.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _defensessignalskl.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _defensessignalsklNPOW.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _discrets.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _connections.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _mod3.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _romerror.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _outputlogicsignalsNLS.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _klconstraints.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _oscfix.Add(listfile[j]);
                }

                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _oscfix2.Add(listfile[j]);
                }

                // AlarmState is the next-to-last section, although its list is created at the top
                // of Init.
                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _alarmState.Add(listfile[j]);
                }


                // The last section. Any lines after its entries are never read.
                j++;
                max = Convert.ToInt32(listfile[j]);
                for (int i = 0; i < max; i++)
                {
                    j++;
                    _externalDefensesSignals.Add(listfile[j]);
                }
            }
            catch (Exception e)
            {
                // The error goes only to the console; the user learns of a failed load through the
                // count checks below.
                Console.WriteLine(e);
            }

            // A missing or unreadable file leaves ReadFix empty and triggers this message. The
            // method returns after showing it, so the Hardware check runs only once ReadFix has
            // entries.
            if (ReadFix.Count <= 0)
            {
                MessageBox.Show("Прочитайте фикс", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Hardware can still be empty when ReadFix loaded, either because loading stopped in
            // an earlier section or because its count was 0. Both returns only end Init: the
            // tables stay as loaded and no exception reaches the caller.
            if (Hardware.Count <= 0)
            {
                MessageBox.Show("Прочитайте конфигурацию оборудования", "Ошибка", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            #endregion [Загрузка]
        }
    }
}

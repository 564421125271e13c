/*
 * Turns one oscillogram read from the device into per-channel sample arrays, and writes or reads
 * them as a .hdr/.cfg/.dat file trio. The public constructor splits the flat word array into 16
 * interleaved channels: four currents, four voltages and eight discrete words. The discrete words
 * are unpacked into 128 one-bit channels, and the analog values are scaled by coefficients derived
 * from the measuring-transformer settings. Save writes the three text files from the raw signed
 * samples and those coefficients, or, for an instance made by Load, copies the files it came from.
 * Load parses the files back through the private constructor and rebuilds scaled values from the
 * coefficients stored in the .cfg.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SYREDOR.MR5.v70.Configuration.Structures.MeasuringTransformer;
using SYREDOR.MR5.v70.Configuration;
using SYREDOR.MR5.v70.Oscilloscope.Structures;

namespace SYREDOR.MR5.v70.Oscilloscope.HelpClasses
{
    public class CountingListV70
    {
        /// <summary>
        /// Words per sample frame in the page data; word k of a frame belongs to channel k.
        /// </summary>
        public const int COUNTING_SIZE = 16;
        /// <summary>
        /// Eight discrete words of 16 bits each; Load also expects exactly this many discrete
        /// columns in every .dat line.
        /// </summary>
        public const int DISCRETS_COUNT = 128;
        public const int CURRENTS_COUNT = 4;
        public const int VOLTAGES_COUNT = 4;
        public static readonly string[] INames = { "Ia", "Ib", "Ic", "In" };
        public static readonly string[] UNames = { "Ua", "Ub", "Uc", "Un" };

        /// <summary>
        /// Samples before the trigger point, taken as Len minus After of the journal record; for a
        /// loaded recording it comes from the Alarm line of the .hdr.
        /// </summary>
        private int _alarm;
        private OscJournalStructV70 _oscJournalStruct;
        /// <summary>
        /// Raw device words split per channel: the outer index is channel 0–15 and the inner index
        /// is the sample.
        /// </summary>
        private readonly ushort[][] _countingArray;
        private ushort[][] _discrets;
        private int _count;
        private double[][] _currents;
        /// <summary>
        /// Signed raw samples that Save writes to the .dat; only the public constructor fills the
        /// inner arrays.
        /// </summary>
        private readonly short[][] _baseCurrents;
        /// <summary>
        /// _minI and _maxI start at 0, so the tracked range always includes zero; the same holds
        /// for _minU and _maxU.
        /// </summary>
        private double _minI;
        private double _maxI;
        private double[][] _voltages;
        private short[][] _baseVoltages;
        private double _minU;
        private double _maxU;
        /// <summary>
        /// Start time text, either the journal's formatted time from the device or, after Load, the
        /// date and time tokens of the .hdr first line.
        /// </summary>
        private string _dateTime;

        public double[][] Currents
        {
            get { return _currents; }
            set { _currents = value; }
        }

        public double[][] Voltages
        {
            get { return _voltages; }
            set { _voltages = value; }
        }

        public ushort[][] Discrets
        {
            get { return _discrets; }
            set { _discrets = value; }
        }
        public int Count { get { return _count; } }
        public int Alarm { get { return _alarm; } }
        /// <summary>
        /// True only for instances built by Load; Save then copies files instead of generating
        /// them.
        /// </summary>
        public bool IsLoad { get; private set; }

        /// <summary>
        /// Path that Load was given; Save derives the source .hdr/.cfg/.dat paths from it.
        /// </summary>
        public string FilePath { get; private set; }

        public string DateAndTime
        {
            get { return _dateTime; }
        }

        /// <summary>
        /// Per-channel multipliers written into the .cfg; they stay null for loaded instances,
        /// which never reach the code that reads them.
        /// </summary>
        private double[] CurrentsKoefs { get; set; }
        private double[] VoltageKoefs { get; set; }

        public CountingListV70(ushort[] pageValue, OscJournalStructV70 oscJournalStruct, MeasureTransStructV70 measure)
        {
            _oscJournalStruct = oscJournalStruct;
            _dateTime = oscJournalStruct.GetFormattedDateTime;
            // Example: Len 1000 and After 200 give an Alarm of 800.
            _alarm = _oscJournalStruct.Len - _oscJournalStruct.After;
            _countingArray = new ushort[COUNTING_SIZE][];
            // Count is the number of whole 16-word frames; an empty pageValue gives Count 0, and
            // the Max/Min calls below then throw InvalidOperationException on the empty arrays.
            _count = pageValue.Length / COUNTING_SIZE;
            for (int i = 0; i < COUNTING_SIZE; i++)
            {
                _countingArray[i] = new ushort[Count];
            }

            int rCount = 0;
            int j = 0;
            // De-interleaves the frames: word k goes to channel k % 16 and sample k / 16, so words
            // 0–15 form sample 0 and words 16–31 form sample 1.
            foreach (var value in pageValue)
            {
                _countingArray[j][rCount] = value;
                j++;
                if (j == COUNTING_SIZE)
                {
                    rCount++;
                    j = 0;
                }
            }

            this._currents = new double[CURRENTS_COUNT][];
            this._baseCurrents = new short[CURRENTS_COUNT][];
            double[] currentsKoefs = new double[CURRENTS_COUNT];
            // Channels 0–3 are currents; each raw word is offset by 32768 into a signed value, so
            // 32768 becomes 0, 0 becomes −32768 and 65535 becomes 32767.
            for (int i = 0; i < CURRENTS_COUNT; i++)
            {
                //для It*
                this._baseCurrents[i] = _countingArray[i].Select(a => (short)(a - 32768)).ToArray();
                // Channel 3 uses Ttnp*5 and channels 0–2 use Tt*40, each times √2/32768; for
                // example, Tt = 100 gives 4000·1.41421/32768 ≈ 0.1726 per count, so a raw 32767
                // scales to about 5657.
                currentsKoefs[i] = (i == 3 ? measure.Ttnp*5 : measure.Tt*40)* Math.Sqrt(2) / 32768d;
                this._currents[i] = _baseCurrents[i].Select(a => currentsKoefs[i] * a).ToArray();
                this._maxI = Math.Max(_maxI,this._currents[i].Max());
                this._minI = Math.Min(_minI, this._currents[i].Min());
            }
            CurrentsKoefs = currentsKoefs;
            
            this._voltages = new double[VOLTAGES_COUNT][];
            this._baseVoltages = new short[VOLTAGES_COUNT][];
            var voltageKoefs = new double[VOLTAGES_COUNT];
            // Channels 4–7 are voltages with the same 32768 offset; channel 7 scales by Tnnp and
            // the others by Tn, each times 256·√2/32768.
            for (int i = 0; i < VOLTAGES_COUNT; i++)
            {
                //для Ut*
                this._baseVoltages[i] = _countingArray[i+4].Select(v => (short)(v - 32768)).ToArray();
                voltageKoefs[i] = (i == 3 ? measure.Tnnp : measure.Tn)* 256d*Math.Sqrt(2) / 32768;
                this._voltages[i] = _baseVoltages[i].Select(a => voltageKoefs[i] * a).ToArray();
                this._maxU = Math.Max(_maxU, this._voltages[i].Max());
                this._minU = Math.Min(_minU, this._voltages[i].Min());
            }
            VoltageKoefs = voltageKoefs;

            // Channels 8–15 each hold 16 discrete bits; unpacking them in this order puts bit i of
            // channel 8+k at discrete index 16·k + i, the order in which the .cfg names them from
            // OscDiscretsList.
            ushort[][] countingDiscrets1 = DiscretArrayInit(_countingArray[8]);
            ushort[][] countingDiscrets2 = DiscretArrayInit(_countingArray[9]);
            ushort[][] countingDiscrets3 = DiscretArrayInit(_countingArray[10]);
            ushort[][] countingDiscrets4 = DiscretArrayInit(_countingArray[11]);
            ushort[][] countingDiscrets5 = DiscretArrayInit(_countingArray[12]);
            ushort[][] countingDiscrets6 = DiscretArrayInit(_countingArray[13]);
            ushort[][] countingDiscrets7 = DiscretArrayInit(_countingArray[14]);
            ushort[][] countingDiscrets8 = DiscretArrayInit(_countingArray[15]);
            var list = new List<ushort[]>(DISCRETS_COUNT);
            list.AddRange(countingDiscrets1);
            list.AddRange(countingDiscrets2);
            list.AddRange(countingDiscrets3);
            list.AddRange(countingDiscrets4);
            list.AddRange(countingDiscrets5);
            list.AddRange(countingDiscrets6);
            list.AddRange(countingDiscrets7);
            list.AddRange(countingDiscrets8);
            _discrets = list.ToArray();
        }

        /// <summary>
        /// Unpacks one channel of words into 16 rows of 0/1 values: row i, sample j is 1 when
        /// GetBit reports bit i of word j as set.
        /// </summary>
        private ushort[][] DiscretArrayInit(ushort[] sourseArray)
        {
            var result = new ushort[16][];
            for (int i = 0; i < 16; i++)
            {
                result[i] = new ushort[sourseArray.Length];
            }
            for (int j = 0; j < sourseArray.Length; j++)
            {
                for (int i = 0; i < 16; i++)
                {
                    result[i][j] = (ushort)(Unicon.Common.Connection.Common.GetBit(sourseArray[j], i) ? 1 : 0);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the recording next to filePath under the .hdr, .cfg and .dat extensions,
        /// replacing any extension filePath has; a null or empty path throws ArgumentException.
        /// </summary>
        public void Save(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new System.ArgumentException();
            }

            if (IsLoad)
            {
                // A recording read from files is written out as copies of those files.
                foreach (var ext in new[] { "hdr", "cfg", "dat" })
                {
                    var source = Path.ChangeExtension(FilePath, ext);
                    var target = Path.ChangeExtension(filePath, ext);
                    // Skips any file whose source and target resolve to the same full path,
                    // compared ignoring case, so saving over the loaded files does not copy a file
                    // onto itself.
                    if (!string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                    {
                        File.Copy(source, target, true);
                    }
                }
                return;
            }

            //Создание Hdr
            var hdrPath = Path.ChangeExtension(filePath, "hdr");
            using (var hdrWriter = new StreamWriter(hdrPath))
            {
                // The first .hdr line is a label, date, time and stage separated by spaces; Load
                // takes the date and time back as tokens 1 and 2, which works because GetDate and
                // GetTime contain no spaces.
                hdrWriter.WriteLine("MPZ03M {0} {1} ступень - {2}", _oscJournalStruct.GetDate, _oscJournalStruct.GetTime, _oscJournalStruct.Stage);
                hdrWriter.WriteLine("Size, ms = {0}", _oscJournalStruct.Len);
                // Load reads this third line back by stripping the "Alarm = " prefix.
                hdrWriter.WriteLine("Alarm = {0}", _alarm);
                hdrWriter.WriteLine(1251);
            }

            //Создание Cfg
            var cgfPath = Path.ChangeExtension(filePath, "cfg");
            var encoding = Encoding.GetEncoding(1251);
            // The .cfg is written with code page 1251, and Load reads it with the same encoding.
            using (var cgfWriter = new StreamWriter(cgfPath, false, encoding))
            {
                cgfWriter.WriteLine("MPZ03M,1");
                // Channel counts: 136 in total, of which 8 are analog and 128 discrete, matching
                // the lines written below.
                cgfWriter.WriteLine("136,8A,128D");
                int i = 1;
                for (int j = 0; j < this.Currents.Length; j++)
                {
                    var info = new NumberFormatInfo() { NumberDecimalSeparator = "." };
                    // Each analog line carries its coefficient as the multiplier, with a 0 offset
                    // and the signed raw range −32768..32767; the dot separator keeps the value
                    // readable by Load's dot-separated parsing whatever the current culture is.
                    cgfWriter.WriteLine("{0},{1},,,A,{2},0,0,-32768,32767,1,1,P", i, INames[j], CurrentsKoefs[j].ToString(info));
                    i++;
                }

                for (int j = 0; j < this.Voltages.Length; j++)
                {
                    var info = new NumberFormatInfo() { NumberDecimalSeparator = "." };
                    cgfWriter.WriteLine("{0},{1},,,V,{2},0,0,-32768,32767,1,1,P", i, UNames[j], VoltageKoefs[j].ToString(info));
                    i++;
                }
                for (int j = 0; j < this.Discrets.Length; j++)
                {
                    // Discrete names come from StringsConfig.OscDiscretsList, indexed 0–127.
                    cgfWriter.WriteLine("{0},{1},0", i, StringsConfig.OscDiscretsList[j]);
                    i++;
                }

                cgfWriter.WriteLine("50");
                cgfWriter.WriteLine("1");
                cgfWriter.WriteLine("1000,{0}", _count);
                // The first time stamp is the record time moved back by Alarm milliseconds; the
                // next line is the record time itself.
                cgfWriter.WriteLine(_oscJournalStruct.GetFormattedDateTimeAlarm(Alarm));
                cgfWriter.WriteLine(_oscJournalStruct.GetFormattedDateTime);
                cgfWriter.WriteLine("ASCII");
            }

            //Создание Dat
            var datPath = Path.ChangeExtension(filePath, "dat");
            using (var datWriter = new StreamWriter(datPath))
            {
                // One line per sample: the index and the index·1000 as six-digit numbers, then 4
                // raw currents, 4 raw voltages and 128 discrete bits; sample 2 starts with
                // "000002,002000".
                for (int i = 0; i < Count; i++)
                {
                    datWriter.Write("{0:D6},{1:D6}", i, i*1000);
                    foreach (var signal in this._baseCurrents)
                    {
                        datWriter.Write(",{0}", signal[i]);
                    }

                    foreach (var signal in this._baseVoltages)
                    {
                        datWriter.Write(",{0}", signal[i]);
                    }

                    foreach (var signal in this.Discrets)
                    {
                        datWriter.Write(",{0}", signal[i]);
                    }
                    datWriter.WriteLine();
                }
            }
        }


        public static CountingListV70 Load(string filePath)
        {
            var hdrPath = Path.ChangeExtension(filePath, "hdr");
            var hdrLines = File.ReadAllLines(hdrPath);
            string[] hdr0 = hdrLines[0].Split(' ');
            var startDateTime = string.Format("{0} {1}", hdr0[1], hdr0[2]);
            int alarm = int.Parse(hdrLines[2].Replace("Alarm = ", string.Empty));

            var cgfPath = Path.ChangeExtension(filePath, "cfg");
            string[] cgfLines = File.ReadAllLines(cgfPath, Encoding.GetEncoding(1251));
            double[,] koeffs = new double[8, 2];
            // Captures the multiplier (valueA) and the offset (valueB) of an analog line; a line
            // that does not match yields empty groups, and double.Parse then throws
            // FormatException.
            Regex aCfgValuesReg = new Regex(@"\d+\,[IU]\w+\,\,\,[AV]\,(?<valueA>[0-9\.-]+)\,(?<valueB>[0-9\.-]+)");

            for (int i = 2; i < 10; i++)
            {
                var valueStr = aCfgValuesReg.Match(cgfLines[i]).Groups["valueA"].Value;
                NumberFormatInfo info = new NumberFormatInfo() { NumberDecimalSeparator = "." };
                koeffs[i - 2, 0] = double.Parse(valueStr, info);
                valueStr = aCfgValuesReg.Match(cgfLines[i]).Groups["valueB"].Value;
                koeffs[i - 2, 1] = double.Parse(valueStr, info);
            }

            int count = int.Parse(cgfLines[140].Replace("1000,", string.Empty));
            // The private constructor only allocates the outer arrays; the inner ones are filled
            // below.
            CountingListV70 countingListV70 = new CountingListV70(count) { _alarm = alarm };

            var datPath = Path.ChangeExtension(filePath, "dat");
            string[] datLines = File.ReadAllLines(datPath);

            // По CFG получаем размер
            var countingCurrents = new double[CURRENTS_COUNT][];
            var countingVoltages = new double[VOLTAGES_COUNT][];
            var countingDiscrets = new ushort[DISCRETS_COUNT][];
            for (int j = 0; j < countingCurrents.Length; j++)
            {
                countingCurrents[j] = new double[count];
            }
            for (int j = 0; j < countingVoltages.Length; j++)
            {
                countingVoltages[j] = new double[count];
            }
            for (int j = 0; j < countingDiscrets.Length; j++)
            {
                countingDiscrets[j] = new ushort[count];
            }
            // Line i of the .dat becomes sample i, so the file must not hold more lines than the
            // .cfg count; columns 0–1, the index and the time, are skipped.
            for (int i = 0; i < datLines.Length; i++)
            {
                string[] values = datLines[i].Split(',');
                for (int j = 0; j < CURRENTS_COUNT; j++)
                {
                    // Scaled value = raw·multiplier + offset; with multiplier 0.1726 and offset 0,
                    // a raw 1000 gives 172.6.
                    countingCurrents[j][i] = Convert.ToDouble(values[j + 2], CultureInfo.InvariantCulture) * koeffs[j, 0] + koeffs[j, 1];
                }

                for (int j = 0; j < VOLTAGES_COUNT; j++)
                {
                    countingVoltages[j][i] = Convert.ToDouble(values[j + 2 + CURRENTS_COUNT], CultureInfo.InvariantCulture) * koeffs[j + CURRENTS_COUNT, 0] + koeffs[j + CURRENTS_COUNT, 1];
                }
                for (int j = 0; j < DISCRETS_COUNT; j++)
                {
                    countingDiscrets[j][i] = Convert.ToUInt16(values[j + 2 + CURRENTS_COUNT + VOLTAGES_COUNT]);
                }
            }

            for (int j = 0; j < CURRENTS_COUNT; j++)
            {
                countingListV70._maxI = Math.Max(countingListV70._maxI, countingCurrents[j].Max());
                countingListV70._minI = Math.Min(countingListV70._minI, countingCurrents[j].Min());
            }

            for (int j = 0; j < VOLTAGES_COUNT; j++)
            {
                countingListV70._maxU = Math.Max(countingListV70._maxU, countingVoltages[j].Max());
                countingListV70._minU = Math.Min(countingListV70._minU, countingVoltages[j].Min());
            }

            countingListV70.Currents = countingCurrents;
            countingListV70.Discrets = countingDiscrets;
            countingListV70.Voltages = countingVoltages;
            // FilePath and IsLoad send a later Save down the path that copies these files.
            countingListV70.FilePath = filePath;
            countingListV70.IsLoad = true;
            // DateAndTime here is "date time" as the .hdr stores them, not the slash format the
            // public constructor uses.
            countingListV70._dateTime = startDateTime;
            return countingListV70;
        }

        /// <summary>
        /// Used only by Load: allocates the outer channel arrays and sets Count, while the inner
        /// base arrays and the coefficients stay unset.
        /// </summary>
        private CountingListV70(int count)
        {
            _discrets = new ushort[DISCRETS_COUNT][];
            _currents = new double[CURRENTS_COUNT][];
            _baseCurrents = new short[CURRENTS_COUNT][];
            _voltages = new double[VOLTAGES_COUNT][];
            _baseVoltages = new short[VOLTAGES_COUNT][];
            _count = count;
        }
    }
}

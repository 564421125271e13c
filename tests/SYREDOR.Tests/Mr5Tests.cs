using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using SYREDOR.MDO.MdoJournal.Structures;
using SYREDOR.MR100.Calibrate.Structures;
using SYREDOR.MR5;
using SYREDOR.MR5.v55.SystemJournal;
using SYREDOR.MR5.v70.Configuration.Structures.MeasuringTransformer;
using SYREDOR.MR5.v70.Measuring;
using SYREDOR.MR5.v70.Measuring.Structures;
using SYREDOR.MR5.v70.Oscilloscope;
using SYREDOR.MR5.v70.Oscilloscope.HelpClasses;
using SYREDOR.MR5.v70.Oscilloscope.Loaders;
using SYREDOR.MR5.v70.Oscilloscope.Structures;
using Unicon.Common.Connection;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>МПЗ-03 (SYREDOR.MR5) oscillograms, measurements and journal and their forms against the stand-in (map
    /// mpz03), the MDO journal (SYREDOR.MDO.MdoJournal.Structures) and the MR100 calibration structures
    /// (SYREDOR.MR100.Calibrate.Structures).</summary>
    public class Mr5Tests
    {
        /// <summary>Journal records: 40 samples from ring word 100 (one page), 120 samples from word 507880 across the
        /// ring's end (three pages: 495, 0, 1); 16 words per sample. Other numbers give an empty record.</summary>
        private static readonly ushort[][] Records =
        {
            new ushort[] { 0, 25, 6, 14, 10, 20, 30, 50, 0, 0, 100, 0, 500, 0, 40, 0, 20, 0, 1, 16 },
            new ushort[] { 1, 25, 6, 15, 11, 0, 5, 7, 0, 0, 0xBFE8, 7, 1096, 0, 120, 0, 60, 0, 2, 16 },
        };

        private static T Struct<T>(params ushort[] words) where T : SYREDOR.Devices.Structures.StructBase, new()
        {
            var value = new T();
            value.InitStruct(Common.TOBYTES(words, false));
            return value;
        }

        private static OscJournalStructV70 Record(int number) =>
            Struct<OscJournalStructV70>(number < Records.Length ? Records[number] : new ushort[20]);

        [Fact]
        public void AddedOverTcpReadsTypeAndVersion()
        {
            // What DllLoader and the Add device menu take from the plug-in.
            Assert.True(DllLoader.IsCorrectDeviceType(typeof(MPZ03)));
            Assert.Equal("МПЗ-03", new MPZ03().NodeName);
            using (var dev = StandIn.Start("mpz03.map"))
            {
                MPZ03 device = dev.Connect<MPZ03>();
                // As TreeManager.OnDeviceVersionLoadOk does when the version words arrive.
                var read = new ManualResetEvent(false);
                device._versionOk += s => read.Set();
                device.LoadVersion(device);
                Assert.True(read.WaitOne(15000));
                device.InitVersion();
                Assert.Equal("MPZ-03", device.DeviceType);
                Assert.Equal("70.02", device.DeviceVersion);
                // MPZ03 has no IDeviceVersion, so the tree lists every IFormView of its library (DllLoader).
                Assert.False(device is IDeviceVersion);
                Type[] forms = typeof(MPZ03).Assembly.GetTypes().Where(DllLoader.IsCorrectFormType).ToArray();
                Assert.Equal(new[] { "Журнал системы", "Измерения", "Осциллограф" },
                    forms.Select(t => ((IFormView)Activator.CreateInstance(t)).NodeName).OrderBy(n => n));
                foreach (Type form in forms)
                    using (var f = (Form)Activator.CreateInstance(form, device))
                        Assert.Equal(typeof(MPZ03), ((IFormView)f).FormDevice);
                device.MB.Dispose();
            }
        }

        /// <summary>Answers the next file dialog (Mono's) with the path, from a timer that runs in its modal loop.</summary>
        private static void AnswerFileDialog(string path)
        {
            // Mono's file dialogs start on the desktop folder and stop with a message when it is missing
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm");
                if (dialog == null) return;
                timer.Dispose();
                object owner = dialog.GetType().GetField("owner", Private).GetValue(dialog);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(owner)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(owner)).PerformClick();
            };
            timer.Start();
        }

        /// <summary>Reads the journal from the form, record by record until the first empty one; gives the status.</summary>
        private static string ReadOscJournal(Form form, Label status)
        {
            Mpz02Tests.Find<Button>(form, b => b.Text == "Прочитать журнал").PerformClick();
            ConnectionTests.Until(() => status.Text.StartsWith("Записей") || status.Text.EndsWith("не прочитан"));
            return status.Text;
        }

        /// <summary>Shows the form, reads the journal and loads the first record; gives the form's info and status lines.</summary>
        private static (Label info, Label status) LoadFirstOscillogram(OscilloscopeForm form)
        {
            form.Show();
            Label info = Mpz02Tests.Find<Label>(form, l => l.Text == "Осциллограмма не загружена");
            Label status = Mpz02Tests.Find<Label>(form, l => l.Dock == DockStyle.Bottom && l != info);
            Assert.Equal("Записей: 2", ReadOscJournal(form, status));
            Mpz02Tests.Find<Button>(form, b => b.Text == "Загрузить осциллограмму").PerformClick();
            ConnectionTests.Until(() => info.Text.StartsWith("Осциллограмма записи") || status.Text.EndsWith("не прочитаны"));
            return (info, status);
        }

        [Fact]
        public void OscillogramsFormReadsTheJournalLoadsARecordSavesItAsComtradeAndOpensItAgain()
        {
            string path = Path.Combine(Path.GetTempPath(), "mpz03-osc-" + Guid.NewGuid().ToString("N"));
            using (var dev = StandIn.Start("mpz03.map"))
            {
                MPZ03 device = dev.Connect<MPZ03>();
                using (var form = new OscilloscopeForm(device))
                {
                    (Label info, Label status) = LoadFirstOscillogram(form);
                    DataGridView grid = Mpz02Tests.Find<DataGridView>(form);
                    Assert.Equal(new[] { "1(посл.)", "14.06.25", "10:20:30.50", "I>", "40", "0", "100", "740", "500", "20", "16" }, Mpz02Tests.Row(grid, 0));
                    Assert.Equal(new[] { "2", "15.06.25", "11:00:05.07", "I>>", "120", "0", "507880", "509800 [1896]", "1096", "60", "16" }, Mpz02Tests.Row(grid, 1));

                    // The first record (one page); its channels are scaled by the ratios read from the device (CT 200 A).
                    Assert.Equal("Осциллограмма записи 1: 06/14/25,10:20:30.500, отсчётов 40, авария на отсчёте 20", info.Text);
                    FieldInfo field = typeof(OscilloscopeForm).GetField("_oscillogram", BindingFlags.NonPublic | BindingFlags.Instance);
                    var read = (CountingListV70)field.GetValue(form);
                    // Sample 0 is ring word 180 (begin - (len - after) * 16): Ia = (180 - 32768) * 200 * 40 * √2 / 32768.
                    Assert.Equal((180 - 32768) * 8000 * Math.Sqrt(2) / 32768, read.Currents[0][0], 9);

                    AnswerFileDialog(path);
                    Mpz02Tests.Find<Button>(form, b => b.Text == "Сохранить").PerformClick();
                    Assert.Equal("Осциллограмма сохранена в " + path + ".cfg", status.Text);
                    AnswerFileDialog(path + ".cfg");
                    Mpz02Tests.Find<Button>(form, b => b.Text == "Открыть").PerformClick();
                    Assert.Equal("Осциллограмма открыта", status.Text);
                    Assert.Equal("Файл " + path + ".cfg: 14.06.25 10:20:30.50, отсчётов 40, авария на отсчёте 20", info.Text);
                    var opened = (CountingListV70)field.GetValue(form);
                    for (int i = 0; i < 4; i++)
                    {
                        Assert.Equal(read.Currents[i], opened.Currents[i], new DoubleTolerance());
                        Assert.Equal(read.Voltages[i], opened.Voltages[i], new DoubleTolerance());
                    }
                    Assert.Equal(read.Discrets, opened.Discrets);
                    // An opened recording is saved as copies of its files.
                    AnswerFileDialog(path + "-copy");
                    Mpz02Tests.Find<Button>(form, b => b.Text == "Сохранить").PerformClick();
                    Assert.Equal(File.ReadAllText(path + ".dat"), File.ReadAllText(path + "-copy.dat"));
                    form.Close();
                }
                // A form opened again reads the journal alone: the closed form's loader no longer follows the reads.
                using (var again = new OscilloscopeForm(device))
                {
                    again.Show();
                    DataGridView grid = Mpz02Tests.Find<DataGridView>(again);
                    Assert.Equal("Записей: 2", ReadOscJournal(again, Mpz02Tests.Find<Label>(again, l => l.Dock == DockStyle.Bottom && l.Text == "")));
                    Assert.Equal(new[] { "1(посл.)", "2" }, new[] { Mpz02Tests.Row(grid, 0)[0], Mpz02Tests.Row(grid, 1)[0] });
                    again.Close();
                }
                device.MB.Dispose();
            }
            foreach (string ext in new[] { "hdr", "cfg", "dat" })
            {
                File.Delete(Path.ChangeExtension(path, ext));
                File.Delete(Path.ChangeExtension(path + "-copy", ext));
            }
        }

        [Fact]
        public void MeasuringFormOpenedAfterAnOscillogramWasLoadedDoesNotMakeTheOscilloscopeReadItAgain()
        {
            using (var dev = StandIn.Start("mpz03.map"))
            {
                MPZ03 device = dev.Connect<MPZ03>();
                using (var form = new OscilloscopeForm(device))
                {
                    Label status = LoadFirstOscillogram(form).status;
                    Assert.Equal("Прочитано страниц: 1 из 1", status.Text);

                    // Measuring's own ratio read starts its cycle; by its third analog read a page read would be shown.
                    int analogReads = 0;
                    device.AnalogDataBase.AllReadOk += s => analogReads++;
                    using (var measuring = new MeasuringForm(device))
                    {
                        measuring.Show();
                        ConnectionTests.Until(() => analogReads >= 3);
                        Assert.Equal("Прочитано страниц: 1 из 1", status.Text);
                        measuring.Close();
                    }
                    form.Close();
                }
                device.MB.Dispose();
            }
        }

        /// <summary>The stand-in serves one page (word i = i) whose word 0 keeps the page number written. The second
        /// record runs across the ring's end (the form test reads the first, in one page).</summary>
        [Fact]
        public void OscillogramIsReadPageByPageAcrossTheRingsEndAndAlignedToItsStart()
        {
            using (var dev = StandIn.Start("mpz03.map"))
            {
                MPZ03 device = dev.Connect<MPZ03>();
                var loader = new OscPageLoader(device);
                var done = new ManualResetEvent(false);
                loader.OscReadSuccessful += () => done.Set();

                loader.StartRead(Record(1));

                Assert.True(done.WaitOne(30000));
                // Samples before the fault start at begin - (len - after) * 16: ring word 136 of page 0.
                IEnumerable<int> expected = Enumerable.Range(136, 888).Concat(new[] { 1 }).Concat(Enumerable.Range(1, 871))
                    .Concat(Enumerable.Range(1000, 24)).Concat(Enumerable.Range(0, 136));
                Assert.Equal(3, loader.PagesCount);
                Assert.Equal(expected.Select(i => (ushort)i), loader.ResultArray);
                loader.Close();
                device.MB.Dispose();
            }
        }

        private class DoubleTolerance : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-9;
            public int GetHashCode(double obj) => 0;
        }

        [Fact]
        public void MeasuredValuesAreAveragedAndScaledByTheTransformerRatiosAndDiscretesDecoded()
        {
            // Tt 128, Ttnp 64, Tn 100, Tnnp 1 x 1000 (bit 15)
            var measure = Struct<MeasureTransStructV70>(128, 64, 25600, 0x8000 | 256);
            var samples = new List<AnalogDataBaseStructV70>
            {
                Struct<AnalogDataBaseStructV70>(2000, 1000, 0, 0, 0, 0, 0, 0, 500, 500),
                Struct<AnalogDataBaseStructV70>(2096, 1048, 0, 0, 0, 0, 0, 0, 524, 524),
            };
            AnalogDataBaseStructV70 analog = samples[0];

            Assert.Equal("80 А", analog.GetIa(samples, measure));
            Assert.Equal("10 А", analog.GetIn(samples, measure));
            Assert.Equal("200 В", analog.GetUa(samples, measure));
            Assert.Equal("2 кВ", analog.GetUn(samples, measure));

            var discrets = new ushort[28];
            discrets[0] = 0x0201;
            discrets[5] = 0x8000;
            discrets[9] = 0x0001;
            discrets[10] = 0x0080;
            discrets[17] = 0x0006;
            var state = Struct<DiscretDataBaseStructV70>(discrets);
            // Entry 9 of the control signals is cleared by the general fault (fault bit 15).
            Assert.Equal(new[] { true, false, false, false, false, false, false, false, false, false },
                state.ManageSignals.Cast<bool>());
            Assert.Equal(new[] { 0, 23 }, Enumerable.Range(0, 24).Where(i => state.InputSignals[i]));
            Assert.Equal(new[] { "", "-", "+" }, new[] { state.InSign, state.IaSign, state.IbSign });
        }

        [Fact]
        public void MeasuringFormShowsTheValuesScaledByTheRatiosReadFromTheDeviceAndTheDiscreteSignals()
        {
            using (var dev = StandIn.Start("mpz03.map"))
            using (var form = new MeasuringForm(dev.Connect<MPZ03>()))
            {
                form.Show();
                Label analog = Mpz02Tests.Find<Label>(form, l => l.Dock == DockStyle.Left);
                Label discret = Mpz02Tests.Find<Label>(form, l => l.Dock == DockStyle.Fill);
                ConnectionTests.Until(() => analog.Text != "-" && discret.Text != "-");
                Assert.Equal("ТТ 200 А, ТТНП 40 А, ТН 100, ТННП 100", Mpz02Tests.Find<Label>(form, l => l.Dock == DockStyle.Bottom).Text);
                string[] values = analog.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Equal(new[] { "Ia = +250 А", "In = 4 А", "Ua = 5.77 кВ", "Uab = 10 кВ", "F = 50 Гц", "P = -3.9 МВт" },
                    new[] { values[0], values[3], values[8], values[11], values[18], values[20] });
                string[] signals = discret.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Equal(new[] { "Индикаторы: 10100000", "Входные сигналы: 101000000000000010000000", "Выходные сигналы: 00000001", "Реле: 1100000000000000" },
                    new[] { signals[2], signals[3], signals[4], signals[5] });
                form.Close();
            }
        }

        [Fact]
        public void SystemJournalFormShowsTheRecordsWithTheirTimesAndMessagesUpToTheFirstEmptyOne()
        {
            using (var dev = StandIn.Start("mpz03.map"))
            using (var form = new SystemJournalForm(dev.Connect<MPZ03>()))
            {
                form.Show();
                Assert.Equal("Записей: 3", Mpz02Tests.Click(form, "Прочитать"));
                DataGridView grid = Mpz02Tests.Find<DataGridView>(form);
                Assert.Equal(new[] { "1", "14.06.25 09:00:00,00", "УСТРОЙСТВО ВКЛЮЧЕНО" }, Mpz02Tests.Row(grid, 0));
                // Codes 149 to 213 are the user-logic messages, numbered from the table's end.
                Assert.Equal(new[] { "3", "14.06.25 10:20:30,07", "СООБЩЕНИЕ СПЛ N 2" }, Mpz02Tests.Row(grid, 2));
                form.Close();
            }
        }

        [Fact]
        public void MdoJournalAndMr100CalibrationGiveTheWordsTheyWereReadFrom()
        {
            ushort[] mdo = Enumerable.Range(1, 400 * 8).Select(i => (ushort)(i * 7)).ToArray();
            var journal = new JournalStructV12(true);
            journal.InitStruct(Common.TOBYTES(mdo, false));
            Assert.Equal(mdo, journal.GetValues());
            Assert.Equal(mdo.Length, journal.GetStructInfo(64).FullSize);

            ushort[] memory = Enumerable.Range(100, 80).Select(i => (ushort)i).ToArray();
            Assert.Equal(memory, Struct<AllMemoryStruct>(memory).Data);
            ushort[] factors = Enumerable.Range(1, 15).Select(i => (ushort)i).ToArray();
            var calibrate = Struct<CalibrateStruct>(factors);
            Assert.Equal(factors, calibrate.GetValues());
            Assert.Equal(new ushort[] { 4, 5, 6 }, new[] { calibrate.Factors[1].B, calibrate.Factors[1].A, calibrate.Factors[1].Pa });

            // Each default factor is its own copy.
            CalibrateStruct.Default.Factors[0].A = 1;
            try
            {
                Assert.Equal(32768, CalibrateStruct.Default.Factors[1].A);
                Assert.Equal(32768, FactorStruct.Default.A);
            }
            finally
            {
                CalibrateStruct.Default.Factors[0].A = 32768;
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.MBServer;
using SYREDOR.MR301;
using SYREDOR.MR301.SystemJournal;
using Unicon.Common.Connection.Queries;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>МПЗ-02pro (SYREDOR.MR301) against the stand-in (map mpz02.map).</summary>
    public class Mpz02Tests
    {
        /// <summary>Subscribes to a device event, starts the operation and waits for the event.</summary>
        private static void Await(Action<Handler> add, Action<Handler> remove, Action start)
        {
            var done = new ManualResetEvent(false);
            Handler handler = s => done.Set();
            add(handler);
            start();
            bool raised = done.WaitOne(15000);
            remove(handler);
            Assert.True(raised);
        }

        private static void LoadConfiguration(MPZ02 d)
        {
            Await(h => d.InputSignalsLoadOK += h, h => d.InputSignalsLoadOK -= h, d.LoadInputSignals);
            Await(h => d.OutputSignalsLoadOK += h, h => d.OutputSignalsLoadOK -= h, d.LoadOutputSignals);
            Await(h => d.AutomaticsPageLoadOK += h, h => d.AutomaticsPageLoadOK -= h, d.LoadAutomaticsPage);
            Await(h => d.ExternalDefensesLoadOK += h, h => d.ExternalDefensesLoadOK -= h, d.LoadExternalDefenses);
            Await(h => d.TokDefensesLoadOK += h, h => d.TokDefensesLoadOK -= h, d.LoadTokDefenses);
        }

        private static string[] Settings(MPZ02 d) => new[]
        {
            d.TT.ToString(), d.MaxTok.ToString(Inv), d.KeyOn, d.ManageSignalKey, d.OutputRele[0].Type, d.OutputRele[0].SignalString,
            d.OutputIndicator[1].SignalString, Common(d.GetOutputLogicSignals(1)), d.AutomaticsMain.APV_Cnf,
            d.AutomaticsReserve.APV_Time_Ready.ToString(Inv), d.ExternalDefensesReserve[0].Mode, d.ExternalDefensesMain[1].Entry,
            d.TokDefensesMain[0].Feature, d.TokDefensesMain[4].WorkConstraint.ToString(Inv)
        };

        private static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;

        private static string Common(BitArray bits) => string.Concat(bits.Cast<bool>().Select(b => b ? '1' : '0'));

        [Fact]
        public void AddedOverTcpReadsTypeAndVersionAndBuildsItsForms()
        {
            using (var dev = StandIn.Start("mpz02.map"))
            {
                MPZ02 d = dev.Connect<MPZ02>();
                // As TreeManager.OnDeviceVersionLoadOk does when the version words arrive.
                Await(h => d._versionOk += h, h => d._versionOk -= h, () => d.LoadVersion(d));
                d.InitVersion();
                Assert.Equal("MPZ-02PRO", d.DeviceType);
                Assert.Equal("2.16", d.DeviceVersion);
                foreach (Type form in d.Forms)
                    using (var f = (Form)Activator.CreateInstance(form, d))
                        Assert.IsAssignableFrom<SYREDOR.Interfaces.IFormView>(f);
                d.MB.Dispose();
            }
        }

        [Fact]
        public void ConfigurationIsReadChangedWrittenAndReadBack()
        {
            using (var dev = StandIn.Start("mpz02.map"))
            {
                MPZ02 d = dev.Connect<MPZ02>();
                LoadConfiguration(d);
                Assert.Equal(new[] { "100", "5", "Д3", "Разрешено", "Блинкер", "Сигнал 3", "Сигнал 2", Common(new BitArray(80) { [8] = true, [79] = true }),
                    "1 крат", "2100", "Сигнализация", "Д2", "Зависимая", "0.61" }, Settings(d));

                d.MaxTok = 6.5;
                d.KeyOn = "Д9";
                d.ManageSignalKey = "Запрещено";
                d.OutputRele[0].Type = "Повторитель";
                d.OutputIndicator[1].SignalString = "Сигнал 40";
                var logic = new BitArray(104) { [2] = true, [79] = true };
                d.SetOutputLogicSignals(1, logic);
                d.AutomaticsMain.APV_Cnf = "2 крата";
                d.AutomaticsReserve.APV_Time_Ready = 2500;
                d.ExternalDefensesReserve[0].Mode = "Отключение";
                d.ExternalDefensesMain[1].Entry = "Д16";
                d.TokDefensesMain[0].Feature = "Независимая";
                d.TokDefensesMain[4].WorkConstraint = 7.5;
                string[] changed = Settings(d);
                Await(h => d.InputSignalsSaveOK += h, h => d.InputSignalsSaveOK -= h, d.SaveInputSignals);
                Await(h => d.OutputSignalsSaveOK += h, h => d.OutputSignalsSaveOK -= h, d.SaveOutputSignals);
                Await(h => d.AutomaticsPageSaveOK += h, h => d.AutomaticsPageSaveOK -= h, d.SaveAutomaticsPage);
                Await(h => d.ExternalDefensesSaveOK += h, h => d.ExternalDefensesSaveOK -= h, d.SaveExternalDefenses);
                Await(h => d.TokDefensesSaveOK += h, h => d.TokDefensesSaveOK -= h, d.SaveTokDefenses);

                MPZ02 again = dev.Connect<MPZ02>();
                LoadConfiguration(again);
                Assert.Equal(changed, Settings(again));
                Assert.Equal("7.5", changed[13]);
                d.MB.Dispose();
                again.MB.Dispose();
            }
        }

        [Fact]
        public void SettingGroupIsChosenAndConfirmed()
        {
            using (var dev = StandIn.Start("mpz02.map"))
            {
                MPZ02 d = dev.Connect<MPZ02>();
                int reads = 0;
                // Each read gets its own name (the queue drops a query whose name is still queued) and the device's
                // priority, so that it runs after the device's write queued before it.
                ushort[] Words(ushort start) => Exchange(d.MB, new Query { name = "check" + ++reads, device = 1, func = 4, priority = 10, dataStart = start, globalSize = 1 });
                d.SelectConstraintGroup(true);
                Assert.Equal(new ushort[] { 1 }, Words(0x400));
                d.SelectConstraintGroup(false);
                Assert.Equal(new ushort[] { 0 }, Words(0x400));
                d.ConfirmConstraint();
                Assert.Equal(new ushort[] { 1 }, Words(0));
                d.MB.Dispose();
            }
        }

        /// <summary>Queues a raw read after the device's own queries and returns the words read.</summary>
        private static ushort[] Exchange(Modbus mb, Query query)
        {
            var done = new ManualResetEvent(false);
            CompleteExchangeHandler handler = (sender, q) =>
            {
                if (q == query)
                    done.Set();
            };
            mb.CompleteExchange += handler;
            mb.AddQuery(query);
            Assert.True(done.WaitOne(15000));
            mb.CompleteExchange -= handler;
            return Unicon.Common.Connection.Common.TOWORDS(query.readBuffer, true);
        }

        [Fact]
        public void MeasurementsAreReadInCycleAndConverted()
        {
            using (var dev = StandIn.Start("mpz02.map"))
            {
                MPZ02 d = dev.Connect<MPZ02>();
                // The first analog reply only asks for the input signals (TT, TTNP); a later one is raised.
                Await(h => d.AnalogSignalsLoadOK += h, h => d.AnalogSignalsLoadOK -= h, d.LoadAnalogSignalsCycle);
                d.RemoveAnalogSignals();
                Assert.Equal(new[] { 73.2421875, 0.07421875 }, new[] { d.Ia, d.Ig });
                // The one-shot diagnostic read gives the same words as the cycle; control signals are bits 1-3 and 5-8.
                Await(h => d.DiagnosticLoadOk += h, h => d.DiagnosticLoadOk -= h, d.LoadDiagnostic);
                Assert.Equal("0100001", Common(d.ManageSignals));
                Assert.Equal("10001100", Common(d.Indicators));
                d.MB.Dispose();
            }
        }

        [Fact]
        public void DateAndTimeAreReadAndWritten()
        {
            using (var dev = StandIn.Start("mpz02.map"))
            {
                MPZ02 d = dev.Connect<MPZ02>();
                StandIn.Run(d.DateAndTime);
                Assert.Equal("15.06.25 12:30:45,00", d.DateAndTime.Value.ToString());
                d.DateAndTime.Value.SetDateTime(new DateTime(2024, 1, 2, 3, 4, 5, 60));
                StandIn.Run(d.DateAndTime, true);
                d.DateAndTime.Value.SetDateTime(new DateTime(2000, 1, 1));
                StandIn.Run(d.DateAndTime);
                Assert.Equal("02.01.24 03:04:05,60", d.DateAndTime.Value.ToString());
                d.MB.Dispose();
            }
        }

        internal static T Find<T>(Control root, Func<T, bool> match = null) where T : Control =>
            root.Controls.Cast<Control>().Select(c => c as T != null && (match == null || match((T)c)) ? (T)c : Find(c, match))
                .FirstOrDefault(c => c != null);

        /// <summary>Clicks the button and pumps the form's messages until its status line reads as done.</summary>
        internal static string Click(Form form, string button)
        {
            Label status = Find<Label>(form, l => l.Dock == DockStyle.Bottom);
            Find<Button>(form, b => b.Text == button).PerformClick();
            DateTime end = DateTime.Now.AddSeconds(15);
            while ((status.Text == "Чтение..." || status.Text == "") && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return status.Text;
        }

        internal static string[] Row(DataGridView grid, int row) =>
            grid.Rows[row].Cells.Cast<DataGridViewCell>().Select(c => c.Value.ToString()).ToArray();

        [Fact]
        public void JournalsAreReadAndShownAlsoWhenEmptyAndAgain()
        {
            using (var dev = StandIn.Start("mpz02.map"))
            {
                MPZ02 d = dev.Connect<MPZ02>();
                for (int pass = 0; pass < 2; pass++)
                {
                    // A second pass after the form was closed (which stops the chain) reads the whole chain again.
                    using (var form = new AlarmJournalForm(d))
                    {
                        form.Show();
                        Assert.Equal("Записей: 2", Click(form, "Прочитать по записям"));
                        DataGridView grid = Find<DataGridView>(form);
                        Assert.Equal(new[] { "1", "Отключение", "14-06-25 10:20:30:50", "I> основная  ABC", "Ia = 122.07",
                            "122.07", "115.96", "119.02", "0.02", "0.01", "0.61", "120.85", "0.30", "10000000", "01000000" }, Row(grid, 0));
                        Assert.Equal("I0> резерв.   BC", Row(grid, 1)[3]);
                        // Paged: the device shows its records one page read after another, until an empty one; on the
                        // second pass its journal has been emptied.
                        if (pass == 1)
                            d.SaveSlot(d.DeviceNumber, new Device.slot(0x6000, 0x6014), "Очистить журнал", d);
                        Assert.Equal(pass == 0 ? "Записей: 2" : "Журнал пуст", Click(form, "Прочитать постранично"));
                        Assert.Equal(pass == 0 ? "Отключение" : null, grid.Rows.Count > 0 ? Row(grid, 0)[1] : null);
                        form.Close();
                    }
                }
                using (var form = new SystemJournalForm(d))
                {
                    form.Show();
                    Assert.Equal("Записей: 2", Click(form, "Прочитать"));
                    Assert.Equal(new[] { "2", "14.06.25 09:05:10,00", "Сообщение 7" }, Row(Find<DataGridView>(form), 1));
                    form.Close();
                }
                d.MB.Dispose();
            }
        }

        [Fact]
        public void SettingsFileKeepsEveryArea()
        {
            MPZ02 a = new MPZ02(new Modbus());
            a.TT = 200;
            a.SpeedupTime = 350000;
            a.OutputIndicator[0].Alarm = true;
            a.OutputRele[7].SignalString = "Сигнал 80";
            a.SetOutputLogicSignals(7, new BitArray(104) { [0] = true, [50] = true });
            a.AutomaticsReserve.AVR_OffTime = 300;
            a.ExternalDefensesMain[7].UROV = true;
            a.TokDefensesReserve[7].WorkTime = 1200;
            string file = Path.GetTempFileName();
            a.SerializeBin(file);
            MPZ02 b = new MPZ02(new Modbus());
            b.Deserialize(file);
            File.Delete(file);
            Assert.Equal(
                new object[] { 200, 350000ul, true, "Сигнал 80", Common(a.GetOutputLogicSignals(7)), 300ul, true, 1200ul },
                new object[] { (int)b.TT, b.SpeedupTime, b.OutputIndicator[0].Alarm, b.OutputRele[7].SignalString,
                    Common(b.GetOutputLogicSignals(7)), b.AutomaticsReserve.AVR_OffTime, b.ExternalDefensesMain[7].UROV,
                    b.TokDefensesReserve[7].WorkTime });
        }

        [Fact]
        public void DamagedSettingsFileIsReportedAndTheFormGoesOn()
        {
            MPZ02 d = new MPZ02(new Modbus());
            string file = Path.ChangeExtension(Path.GetTempFileName(), "xml");
            d.SerializeBin(file);
            var saved = new XmlDocument();
            saved.Load(file);
            var messages = new List<string>();
            // Answers the file dialog with the file and the message box with OK, as a user would.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                {
                    if (f.GetType().Name == "DialogForm")
                    {
                        var dialog = FormsTests.Field<FileDialog>(f, "owner");
                        FormsTests.Field<ComboBox>(dialog, "fileNameComboBox").Text = file;
                        FormsTests.Field<Button>(dialog, "openSaveButton").PerformClick();
                    }
                    else if (f.GetType().Name == "MessageBoxForm")
                    {
                        messages.Add(FormsTests.Field<string>(f, "msgbox_text"));
                        FormsTests.Field<Button[]>(f, "buttons")[0].PerformClick();
                    }
                }
            };
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            using (var form = new ConfigurationForm(d))
            {
                form.Show();
                timer.Start();
                // External defenses of 4 words instead of 32, and current defenses that are not base64.
                foreach (var (node, text) in new[] { ("Защиты_внешние_основные", Convert.ToBase64String(new byte[8])), ("Токовые_основные", "не base64") })
                {
                    var damaged = (XmlDocument)saved.Clone();
                    damaged.SelectSingleNode("/МР301_уставки/" + node).InnerText = text;
                    damaged.Save(file);
                    Find<Button>(form, b => b.Text == "Загрузить из файла").PerformClick();
                }
                timer.Dispose();
            }
            Assert.Equal(new[] { "Файл уставок МПЗ-02pro поврежден", "Файл уставок МПЗ-02pro поврежден" }, messages);
            // The device keeps its settings whole: they are still saved.
            d.SerializeBin(file);
            File.Delete(file);
        }

        [Fact]
        public void ConfigurationFormListsTheSettingsOnly()
        {
            using (var form = new ConfigurationForm(new MPZ02(new Modbus())))
            {
                var shown = ((CategoryView)Find<PropertyGrid>(form).SelectedObject).GetProperties().Cast<PropertyDescriptor>().ToList();
                Assert.Equal(new[] { "Автоматика", "Внешние защиты", "Входные сигналы", "Выходные сигналы", "Параметры тока и напряжений", "Токовые защиты" },
                    shown.Select(p => p.Category).Distinct().OrderBy(c => c));
                Assert.Contains(shown, p => p.Name == "OutputRele");
            }
        }

        [Fact]
        public void ProjectSavedAndOpenedAgainStillExchanges()
        {
            using (var dev = StandIn.Start("mpz02.map"))
            {
                MPZ02 d = dev.Connect<MPZ02>();
                d.DeviceDlgInfo = new DeviceDlgInfo();
                var doc = new XmlDocument();
                XmlElement saved = d.ToXml(doc);
                d.MB.Dispose();
                // As ProjectLoader.CreateDevice: a bare instance reads the element, then a second one is built on its Modbus.
                var loaded = new MPZ02();
                loaded.FromXml(saved);
                var clone = new MPZ02(loaded.MB) { DeviceNumber = loaded.DeviceNumber };
                Await(h => clone.InputSignalsLoadOK += h, h => clone.InputSignalsLoadOK -= h, clone.LoadInputSignals);
                Assert.Equal(100, clone.TT);
                clone.MB.Dispose();
            }
        }

        [Fact]
        public void FailedReadsKeepTheSettings()
        {
            string map = Path.GetTempFileName();
            File.WriteAllText(map, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "maps", "mpz02.map")) + "unit 1\n");
            using (var dev = StandIn.Start(map))
            {
                MPZ02 d = dev.Connect<MPZ02>();
                LoadConfiguration(d);
                // Unit 2 gets no answer: the first query of each pair fails (and a failure over TCP drops the rest).
                d.DeviceNumber = 2;
                foreach (var (load, name) in new (Action, string)[] { (d.LoadOutputSignals, "LoadOutputLogic2"), (d.LoadExternalDefenses, "LoadExternalDefenses12") })
                {
                    var failed = new ManualResetEvent(false);
                    CompleteExchangeHandler handler = (s, q) => { if (q.name == name && q.fail > 0) failed.Set(); };
                    d.MB.CompleteExchange += handler;
                    load();
                    Assert.True(failed.WaitOne(30000));
                    d.MB.CompleteExchange -= handler;
                    // Let the exchange thread drop the queue and stop before the next load.
                    while (!d.MB.IsQueryListEmpty)
                        Thread.Sleep(50);
                    Thread.Sleep(500);
                }
                d.DeviceNumber = 1;
                Assert.Equal(Common(new BitArray(80) { [0] = true, [2] = true }), Common(d.GetOutputLogicSignals(0)));
                Await(h => d.ExternalDefensesSaveOK += h, h => d.ExternalDefensesSaveOK -= h, d.SaveExternalDefenses);
                d.MB.Dispose();
            }
            File.Delete(map);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Devices.Structures;
using SYREDOR.Kl;
using SYREDOR.Kl.Structures;
using SYREDOR.MBServer;
using Unicon.Common.Connection.Queries;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>МЛК, МЛК10 and the КСО control unit (КЛ) against the stand-in (maps mlk, mlk10, kl).</summary>
    public class MlkTests
    {
        [Theory]
        [InlineData("mlk.map", typeof(MLK.MLK), "МЛК12", 5)]
        [InlineData("mlk10.map", typeof(MLK10.MLK10), "МЛК10", 3)]
        [InlineData("kl.map", typeof(KlDevice), "КЛ27", 5)]
        public void VersionIsReadOnConnectAndFormsOpenOnTheDevice(string map, Type type, string version, int formCount)
        {
            using (var dev = StandIn.Start(map))
            {
                Device device = dev.Connect(type);
                var read = new ManualResetEvent(false);
                device._versionOk += s => read.Set();
                device.LoadVersion(device);
                Assert.True(read.WaitOne(15000));
                device.InitVersion();
                Assert.Equal(version, device.Info.Version);
                // The tree takes IDeviceVersion.Forms, else every IFormView of the device's library (DllLoader).
                Type[] forms = device is IDeviceVersion versioned ? versioned.Forms : type.Assembly.GetTypes().Where(DllLoader.IsCorrectFormType).ToArray();
                Assert.Equal(formCount, forms.Length);
                foreach (Type form in forms)
                    using ((Form)Activator.CreateInstance(form, device)) { }
                device.MB.Dispose();
            }
        }

        [Fact]
        public void IoRamIsReadInCycle()
        {
            using (var dev = StandIn.Start("kl.map"))
            {
                var device = dev.Connect<KlDevice>();
                var reads = new BlockingCollection<ushort>();
                device.UioRam.AllReadOk += s => reads.Add(device.UioRam.Value.Words[0]);
                device.UioRam.LoadStructCycle();
                Assert.True(reads.TryTake(out ushort first, 15000));
                Assert.Equal(5, first);
                // A change in the device shows in a later cycle.
                device.MB.AddQuery(new Query { name = "change", device = 1, func = 16, priority = 10, dataStart = 0x0800, writeBuffer = new ushort[] { 0xAA } });
                ushort later = 0;
                for (int i = 0; i < 20 && later != 0xAA; i++)
                    Assert.True(reads.TryTake(out later, 15000));
                Assert.Equal(0xAA, later);
                device.UioRam.RemoveStructQueries();
                device.MB.Dispose();
            }
        }

        [Fact]
        public void ClockIsReadAndSet()
        {
            using (var dev = StandIn.Start("mlk.map"))
            {
                var device = dev.Connect<MLK.MLK>();
                StandIn.Run(device.Clock);
                Clock clock = device.Clock.Value;
                Assert.Equal(new byte[] { 15, 6, 25, 12, 30, 45 }, new[] { clock.Day, clock.Month, clock.Year, clock.Hour, clock.Minute, clock.Second });
                clock.Hour = 8;
                clock.Minute = 5;
                StandIn.Run(device.Clock, true);
                clock.Hour = clock.Minute = 0;
                StandIn.Run(device.Clock);
                Assert.Equal(new byte[] { 15, 6, 8, 5 }, new[] { clock.Day, clock.Month, clock.Hour, clock.Minute });
                device.MB.Dispose();
            }
        }

        [Fact]
        public void ConfigurationAreasAreReadChangedAndWrittenBackWithoutOverlap()
        {
            using (var dev = StandIn.Start("kl.map"))
            {
                var device = dev.Connect<KlDevice>();
                StandIn.Run(device.ConfigRs485);
                Assert.Equal(new ushort[] { 2, 3 }, device.ConfigRs485.Value.Words.Take(2));
                ushort[][] areas =
                {
                    device.ConfigUSB.Value.Words, device.ConfigRs485.Value.Words, device.ConfigRequest.Value.Words,
                    device.CalibrovkaAnalog.Value.Words, device.CalibrovkaGister.Value.Words
                };
                for (int i = 0; i < areas.Length; i++)
                    for (int j = 0; j < areas[i].Length; j++)
                        areas[i][j] = (ushort)(0x100 * (i + 1) + j);
                StandIn.Run(device.ConfigUSB, true);
                StandIn.Run(device.ConfigRs485, true);
                StandIn.Run(device.ConfigRequest, true);
                StandIn.Run(device.CalibrovkaAnalog, true);
                StandIn.Run(device.CalibrovkaGister, true);
                foreach (ushort[] area in areas)
                    Array.Clear(area, 0, area.Length);
                StandIn.Run(device.ConfigUSB);
                StandIn.Run(device.ConfigRs485);
                StandIn.Run(device.ConfigRequest);
                StandIn.Run(device.CalibrovkaAnalog);
                StandIn.Run(device.CalibrovkaGister);
                for (int i = 0; i < areas.Length; i++)
                    Assert.Equal(Enumerable.Range(0, areas[i].Length).Select(j => (ushort)(0x100 * (i + 1) + j)), areas[i]);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void JournalsAreReadAndMessagesDecoded()
        {
            using (var dev = StandIn.Start("mlk.map"))
            {
                var device = dev.Connect<MLK.MLK>();
                StandIn.Run(device.SysJournalHeader);
                Assert.Equal(2, device.SysJournalHeader.Value.CountRecord);
                MemoryEntity<Journal> journal = device.GetJournal("Системный журнал", "Системный журнал", 2, 0x3802);
                StandIn.Run(journal);
                JournalRecord[] records = journal.Value.Records;
                Assert.Equal("Сообщение 3 (текст не задан)", Strings.SysJournalMessages[records[0].Index]);
                Assert.Equal("15.6.2025 12:30:45", records[0].Date);
                Assert.Equal("15.06.0025 12:30:45", records[0].DateString);
                Assert.Equal("7", records[0].Value);
                Assert.Equal("нажат сброс", records[1].Value);
                StandIn.Run(device.LogicJournalHeader);
                journal = device.GetJournal("Журнал логики", "Журнал логики", device.LogicJournalHeader.Value.CountRecord, 0x4802);
                StandIn.Run(journal);
                Assert.Equal("42", journal.Value.Records.Single().Value);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void LogicProgramAndSignatureAreReadAndWrittenBack()
        {
            using (var dev = StandIn.Start("kl.map"))
            {
                var device = dev.Connect<KlDevice>();
                // The logic program tab of the form holds the program entity sized by the form (4096 words at 0x8000).
                using (var form = new KlLogicProgramm(device))
                {
                    var program = (MemoryEntity<SomeStruct>)form.Controls.OfType<TabControl>().Single().TabPages[0].Tag;
                    StandIn.Run(program);
                    Assert.Equal(new ushort[] { 0x1234, 0x5678, 0x9ABC }, program.Value.Values.Take(3));
                    device.MB.AddQuery(new Query { name = "change", device = 1, func = 16, priority = 10, dataStart = 0x8001, writeBuffer = new ushort[] { 0xDEAD } });
                    StandIn.Run(program, true);
                    StandIn.Run(program);
                    Assert.Equal(0x5678, program.Value.Values[1]);
                }
                MemoryEntity<SomeStruct> signature = device.Signature;
                StandIn.Run(signature);
                Assert.Equal(new ushort[] { 0x11, 0x22, 0x33 }, signature.Value.Values.Take(3));
                signature.Value.Values[127] = 0x7F;
                StandIn.Run(signature, true);
                signature = device.Signature;
                StandIn.Run(signature);
                Assert.Equal(0x7F, signature.Value.Values[127]);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void QueryCountAndListAreReadAndWritten()
        {
            using (var dev = StandIn.Start("mlk.map"))
            {
                var device = dev.Connect<MLK.MLK>();
                StandIn.Run(device.QueryCount);
                StandIn.Run(device.ConfigRequest);
                Assert.Equal(2, device.QueryCount.Value.CountNumber);
                Assert.Equal(new ushort[] { 0x0102, 0x0004, 0x0000, 0x0008 }, device.ConfigRequest.Value.Words.Take(4));
                device.QueryCount.Value.CountNumber = 3;
                device.ConfigRequest.Value.Words[63] = 0x3F;
                StandIn.Run(device.QueryCount, true);
                StandIn.Run(device.ConfigRequest, true);
                device.QueryCount.Value.CountNumber = 0;
                device.ConfigRequest.Value.Words[63] = 0;
                StandIn.Run(device.QueryCount);
                StandIn.Run(device.ConfigRequest);
                Assert.Equal(3, device.QueryCount.Value.CountNumber);
                Assert.Equal(0x3F, device.ConfigRequest.Value.Words[63]);
                device.MB.Dispose();
            }
        }

        private static TabPage[] Pages(Form form) => form.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().ToArray();

        [Fact]
        public void Mlk10InputsOutputsAndSystemErrorsAreReadAndItsClockIsSet()
        {
            using (var dev = StandIn.Start("mlk10.map"))
            {
                var device = dev.Connect<MLK10.MLK10>();
                using (var form = new MLK10.Mlk10InOutForm(device))
                {
                    TabPage[] pages = Pages(form);
                    Assert.Equal(new[] { "Входы и выходы", "Системные ошибки" }, pages.Select(page => page.Text));
                    var uioRam = (MemoryEntity<UIORam>)pages[0].Tag;
                    var sysErr = (MemoryEntity<SysErr>)pages[1].Tag;
                    StandIn.Run(uioRam);
                    StandIn.Run(sysErr);
                    Assert.Equal(new ushort[] { 5, 3 }, uioRam.Value.Words.Take(2));
                    Assert.Equal(new ushort[] { 2, 0, 8 }, sysErr.Value.Words.Take(3));
                }
                StandIn.Run(device.Clock);
                Assert.Equal(15, device.Clock.Value.Day);
                device.Clock.Value.Hour = 8;
                StandIn.Run(device.Clock, true);
                device.Clock.Value.Hour = 0;
                StandIn.Run(device.Clock);
                Assert.Equal(8, device.Clock.Value.Hour);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void Mlk10ConfigurationIsReadChangedAndWritten()
        {
            using (var dev = StandIn.Start("mlk10.map"))
            {
                var device = dev.Connect<MLK10.MLK10>();
                using (var form = new MLK10.Mlk10Configuration(device))
                {
                    TabPage[] pages = Pages(form);
                    Assert.Equal(new[] { "RS-232", "RS-485", "Запросы к модулям", "Аналоговый канал" }, pages.Select(page => page.Text));
                    dynamic[] areas = pages.Select(page => (dynamic)page.Tag).ToArray();
                    ushort[][] words = areas.Select(area => { StandIn.Run(area); return (ushort[])area.Value.Words; }).ToArray();
                    Assert.Equal(new ushort[] { 5, 3, 4, 4095 }, words.Select(area => area[1]));
                    for (int i = 0; i < areas.Length; i++)
                    {
                        words[i][1] = (ushort)(0x100 + i);
                        StandIn.Run(areas[i], true);
                        words[i][1] = 0;
                        StandIn.Run(areas[i]);
                    }
                    Assert.Equal(new ushort[] { 0x100, 0x101, 0x102, 0x103 }, words.Select(area => area[1]));
                }
                device.MB.Dispose();
            }
        }

        [Fact]
        public void Mlk10JournalIsReadThroughGetJournal()
        {
            using (var dev = StandIn.Start("mlk10.map"))
            {
                var device = dev.Connect<MLK10.MLK10>();
                MemoryEntity<Journal> journal = device.GetJournal("Журнал", MLK10.Mlk10JournalForm.JOURNAL_RECORDS, MLK10.Mlk10JournalForm.JOURNAL_START);
                StandIn.Run(journal);
                JournalRecord[] records = journal.Value.Records;
                Assert.Equal(16, records.Length);
                Assert.Equal("15.6.2025 12:30:45", records[0].Date);
                Assert.Equal("7", records[0].Value);
                Assert.Equal("нажат сброс", records[1].Value);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void SystemErrorsAndOutputValueAreReadOnTheInOutForm()
        {
            using (var dev = StandIn.Start("kl.map"))
            {
                var device = dev.Connect<KlDevice>();
                using (var form = new KlInOutForm(device))
                {
                    TabPage[] pages = Pages(form);
                    Assert.Equal(new[] { "Входы и выходы", "Системные ошибки", "Выводимое значение" }, pages.Select(page => page.Text));
                    var sysErr = (MemoryEntity<SysErr>)pages[1].Tag;
                    var output = (MemoryEntity<SomeStruct>)pages[2].Tag;
                    StandIn.Run(sysErr);
                    StandIn.Run(output);
                    Assert.Equal(new ushort[] { 1, 0, 4 }, sysErr.Value.Words.Take(3));
                    Assert.Equal(new ushort[] { 250 }, output.Value.Values);
                }
                device.MB.Dispose();
            }
        }

        [Fact]
        public void ClockConfigurationIsReadAndWrittenOnTheConfigurationForm()
        {
            using (var dev = StandIn.Start("mlk.map"))
            {
                var device = dev.Connect<MLK.MLK>();
                using (var form = new KlConfiguration(device))
                {
                    TabPage[] pages = Pages(form).Skip(5).ToArray();
                    Assert.Equal(new[] { "Конфигурация часов", "Новая конфигурация часов" }, pages.Select(page => page.Text));
                    var clockConfig = (MemoryEntity<ClockConfig>)pages[0].Tag;
                    var newClockConfig = (MemoryEntity<NewClockConfig>)pages[1].Tag;
                    StandIn.Run(clockConfig);
                    StandIn.Run(newClockConfig);
                    Assert.Equal(new ushort[] { 1, 3 }, clockConfig.Value.Words.Take(2));
                    Assert.Equal(new ushort[] { 1, 60 }, newClockConfig.Value.Words.Take(2));
                    clockConfig.Value.Words[1] = 5;
                    newClockConfig.Value.Words[1] = 30;
                    StandIn.Run(clockConfig, true);
                    StandIn.Run(newClockConfig, true);
                    clockConfig.Value.Words[1] = newClockConfig.Value.Words[1] = 0;
                    StandIn.Run(clockConfig);
                    StandIn.Run(newClockConfig);
                    Assert.Equal(5, clockConfig.Value.Words[1]);
                    Assert.Equal(30, newClockConfig.Value.Words[1]);
                }
                device.MB.Dispose();
            }
        }

        [Fact]
        public void LogicRegistersConstantsAndSclpAreReadAndWrittenFromTheirText()
        {
            using (var dev = StandIn.Start("mlk.map"))
            {
                var device = dev.Connect<MLK.MLK>();
                using (var form = new KlLogicProgramm(device))
                {
                    TabPage[] pages = Pages(form).Skip(3).ToArray();
                    Assert.Equal(new[] { "Регистры логической программы", "Константы", "Регистр SCLP" }, pages.Select(page => page.Text));
                    Button write = form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(button => button.Text == "Записать");
                    form.Show();
                    ushort[] first = { 0x10, 100, 7 };
                    for (int i = 0; i < pages.Length; i++)
                    {
                        dynamic area = pages[i].Tag;
                        StandIn.Run(area);
                        Assert.Equal(first[i], (ushort)area.Value.GetValues()[0]);
                        // The write button writes the page's text as the user edited it: words after the address of a line.
                        var written = new ManualResetEvent(false);
                        area.AllWriteOk += new MemoryEntityOperationComplite(sender => written.Set());
                        form.Controls.OfType<TabControl>().Single().SelectedTab = pages[i];
                        pages[i].Controls[0].Text = string.Format("{0:X4}: ABC{1}", (int)area.Slots[0].Start, i);
                        write.PerformClick();
                        Assert.True(written.WaitOne(15000));
                        StandIn.Run(area);
                        Assert.Equal(0xABC0 + i, (int)area.Value.GetValues()[0]);
                    }
                }
                device.MB.Dispose();
            }
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SYREDOR.CS;
using SYREDOR.CS.MBManagement.VersionForms;
using SYREDOR.CS.Structures;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.MBServer;
using Unicon.Common.Connection;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>ТЦС100 (SYREDOR.CS) against the stand-in (map cs.map).</summary>
    public class CsTests
    {
        /// <summary>Reads the alarm journal as the journal form does: info first, then the records.</summary>
        private static CS.CS.AlarmJournalRecord[] ReadJournal(CS.CS device)
        {
            var done = new ManualResetEvent(false);
            Handler info = s => device.ReadJournal();
            Handler ready = s => done.Set();
            device.AlarmJournalInfoLoadOk += info;
            device.AllAlarmJournalLoadOk += ready;
            device.LoadJournalInfo();
            Assert.True(done.WaitOne(15000));
            device.AlarmJournalInfoLoadOk -= info;
            device.AllAlarmJournalLoadOk -= ready;
            return device.Journal.Records;
        }

        [Fact]
        public void VersionIsReadOnConnectAndGivesTheFormList()
        {
            using (var dev = StandIn.Start("cs.map"))
            {
                CS.CS device = dev.Connect<CS.CS>();
                var read = new ManualResetEvent(false);
                device._versionOk += s => read.Set();
                device.LoadVersion(device);
                Assert.True(read.WaitOne(15000));
                Assert.Equal("8.1.00", device.DeviceVersion);
                Assert.Equal("ТЦС100", device.DeviceType);
                Assert.Equal(4, device.Forms.Length);
                foreach (Type form in device.Forms)
                    using (var f = (Form)Activator.CreateInstance(form, device))
                        Assert.NotEqual("", f.Text);
                // The information form is there from 8.1 on, also when the minor number is lower (9.0).
                device.DeviceVersion = "9.0.00";
                Assert.Contains(typeof(PoInformationForm), device.Forms);
                device.DeviceVersion = "с 6.8.04 до 8.1.00";
                Assert.Equal("7.0.01", device.DeviceVersion);
                Assert.DoesNotContain(typeof(PoInformationForm), device.Forms);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void DiagnosticsAreReadInCycle()
        {
            using (var dev = StandIn.Start("cs.map"))
            {
                CS.CS device = dev.Connect<CS.CS>();
                var reads = new BlockingCollection<string>();
                device.DiagnosticLoadOk += s => reads.Add(
                    string.Concat(device.GetDiskretInputs(0).Cast<bool>().Select(b => b ? "1" : "0")) + " " +
                    string.Concat(device.GetDiskretOutputs().Cast<bool>().Select(b => b ? "1" : "0")) + " " +
                    string.Join(",", device.GetKISInputs()));
                device.LoadDiagnosticCycle();
                Assert.True(reads.TryTake(out string first, 15000));
                Assert.Equal("1010000000 11000000 1,0,0,0,0,0", first);
                Assert.True(reads.TryTake(out string second, 15000));
                device.RemoveDiagnostic();
                device.MB.Dispose();
            }
        }

        [Fact]
        public void DateAndTimeAreReadAndWritten()
        {
            using (var dev = StandIn.Start("cs.map"))
            {
                CS.CS device = dev.Connect<CS.CS>();
                var reads = new BlockingCollection<ushort[]>();
                device.TimeLoadOk += s => reads.Add(new[]
                {
                    device.TIME_YEAR, device.TIME_MONTH, device.TIME_DATE, device.TIME_HOUR, device.TIME_MINUTES, device.TIME_SECONDS
                });
                device.LoadTimeCycle();
                Assert.True(reads.TryTake(out ushort[] time, 15000));
                Assert.Equal(new ushort[] { 25, 6, 15, 12, 30, 45 }, time);
                device.TIME_HOUR = 8;
                device.TIME_MINUTES = 5;
                device.WriteTime();
                for (int i = 0; i < 10 && time[3] != 8; i++)
                    Assert.True(reads.TryTake(out time, 15000));
                Assert.Equal(new ushort[] { 25, 6, 15, 8, 5, 45 }, time);
                device.StopReadingTime();
                device.MB.Dispose();
            }
        }

        [Fact]
        public void AcknowledgeCommandIsWritten()
        {
            using (var dev = StandIn.Start("cs.map"))
            {
                CS.CS device = dev.Connect<CS.CS>();
                var saved = new ManualResetEvent(false);
                device.CvitCommandSaveOk += s => saved.Set();
                device.SendCvitCommand(CS.CS.LogicCommand.CVIT);
                Assert.True(saved.WaitOne(15000));
                StandIn.Run(device.Command);
                Assert.Equal(2, device.Command.Value.Word);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void AlarmJournalIsReadAlsoWhenEmpty()
        {
            using (var dev = StandIn.Start("cs.map"))
            {
                CS.CS device = dev.Connect<CS.CS>();
                CS.CS.AlarmJournalRecord record = ReadJournal(device).Single();
                Assert.Equal("Питание включено", record.Message);
                Assert.Equal("15.06.25  12:30:45.000", record.Time);
                Assert.Equal("1010000000", record.Discret_1);
                // An empty journal (record count 0) still completes.
                device.SaveSlot(1, new Device.slot(0x0600, 0x0602), "clear", device);
                Assert.Empty(ReadJournal(device));
                device.MB.Dispose();
            }
        }

        [Fact]
        public void ConfigurationIsReadChangedWrittenAndReadAgain()
        {
            using (var dev = StandIn.Start("cs.map"))
            {
                CS.CS device = dev.Connect<CS.CS>();
                StandIn.Run(device.Configuration);
                ConfigurationStruct config = device.Configuration.Value;
                Assert.Equal(new ushort[] { 1, 2, 3 }, config.Discret1.Take(3));
                Assert.Equal(new ushort[] { 0x11, 1, 7, 9 }, new[] { config.Relay[0], config.Kis[0], config.Commutation[0], config.Blocking[0] });
                config.Relay[0] = 0x22;
                config.Blocking[63] = 0x55;
                StandIn.Run(device.Configuration, true);
                StandIn.Run(device.ConfigurationNew);
                ConfigurationStructNew again = device.ConfigurationNew.Value;
                Assert.Equal(new ushort[] { 1, 0x22, 0x55 }, new[] { again.Discret1[0], again.Relay[0], again.Blocking[63] });
                device.MB.Dispose();
            }
        }

        [Fact]
        public void ConfigurationFileIsTurnedIntoTheImageFrom0x300()
        {
            string file = Path.GetTempFileName();
            try
            {
                string Slot(int count, int first) =>
                    Convert.ToBase64String(Enumerable.Range(first, count).Select(w => (ushort)w).ToArray().TOBYTES(true));
                File.WriteAllText(file, "<CS><Коммутация>" + Slot(64, 100) + "</Коммутация><Блокировки>" + Slot(64, 200) +
                    "</Блокировки><Дискрет_конфиг1>" + Slot(64, 1) + "</Дискрет_конфиг1><Дискрет_конфиг4>" + Slot(64, 4) +
                    "</Дискрет_конфиг4><Кис_конфиг>" + Slot(32, 50) + "</Кис_конфиг><Реле>" + Slot(32, 10) + "</Реле></CS>");
                byte[] image = new CS.CS().Deserialize(file);
                Assert.Equal(768 * 2, image.Length);
                var config = new ConfigurationStruct();
                config.InitStruct(image);
                Assert.Equal(new ushort[] { 1, 0, 4, 50, 81 }, new[] { config.Discret1[0], config.Discret2[0], config.Discret4[0], config.Kis[0], config.Kis[31] });
                // 6 relay words, 40 + 6 words of commutation and of blocking are taken from the file.
                Assert.Equal(new ushort[] { 15, 0 }, new[] { config.Relay[5], config.Relay[6] });
                Assert.Equal(new ushort[] { 139, 140, 145, 0 }, new[] { config.Commutation[39], config.Commutation[40], config.Commutation[45], config.Commutation[46] });
                Assert.Equal(new ushort[] { 245, 0 }, new[] { config.Blocking[45], config.Blocking[46] });
                File.WriteAllText(file, "<CS>");
                Assert.Throws<FileLoadException>(() => new CS.CS().Deserialize(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

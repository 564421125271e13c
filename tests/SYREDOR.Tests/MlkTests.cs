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
    /// <summary>Issue 7: МЛК, МЛК10 and the КСО control unit (КЛ) against the stand-in (maps mlk, mlk10, kl).</summary>
    public class MlkTests
    {
        /// <summary>Connects the way DeviceManager does (Modbus TCP) and builds the device as DeviceManager does.</summary>
        private static Device Connect(StandIn dev, Type type)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 1000 };
            socket.Connect("127.0.0.1", dev.Port);
            var mb = new Modbus();
            mb.SetNetworkConnection(socket, ModbusType.ModbusTcp);
            var device = (Device)Activator.CreateInstance(type, mb);
            device.DeviceNumber = 1;
            return device;
        }

        /// <summary>Runs a read (or write) of the entity and waits for its AllReadOk (AllWriteOk).</summary>
        private static void Run<T>(MemoryEntity<T> entity, bool write = false) where T : IStruct, IStructInit, new()
        {
            var done = new ManualResetEvent(false);
            bool ok = false;
            MemoryEntityOperationComplite okHandler = s => { ok = true; done.Set(); };
            MemoryEntityOperationComplite failHandler = s => done.Set();
            if (write) { entity.AllWriteOk += okHandler; entity.AllWriteFail += failHandler; entity.SaveStruct(); }
            else { entity.AllReadOk += okHandler; entity.AllReadFail += failHandler; entity.LoadStruct(); }
            Assert.True(done.WaitOne(15000) && ok);
            entity.AllReadOk -= okHandler;
            entity.AllWriteOk -= okHandler;
            // Let the exchange thread end as it does between a user's clicks: Modbus adds to and cleans its queue
            // from two threads without a lock, so a query added while the thread is ending can be lost.
            Thread.Sleep(200);
        }

        [Theory]
        [InlineData("mlk.map", typeof(MLK.MLK), "МЛК12", 5)]
        [InlineData("mlk10.map", typeof(MLK10.MLK10), "МЛК10", 0)]
        [InlineData("kl.map", typeof(KlDevice), "КЛ27", 5)]
        public void VersionIsReadOnConnectAndFormsOpenOnTheDevice(string map, Type type, string version, int formCount)
        {
            using (var dev = StandIn.Start(map))
            {
                Device device = Connect(dev, type);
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
                var device = (KlDevice)Connect(dev, typeof(KlDevice));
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
                var device = (MLK.MLK)Connect(dev, typeof(MLK.MLK));
                Run(device.Clock);
                Clock clock = device.Clock.Value;
                Assert.Equal(new byte[] { 15, 6, 25, 12, 30, 45 }, new[] { clock.Day, clock.Month, clock.Year, clock.Hour, clock.Minute, clock.Second });
                clock.Hour = 8;
                clock.Minute = 5;
                Run(device.Clock, true);
                clock.Hour = clock.Minute = 0;
                Run(device.Clock);
                Assert.Equal(new byte[] { 15, 6, 8, 5 }, new[] { clock.Day, clock.Month, clock.Hour, clock.Minute });
                device.MB.Dispose();
            }
        }

        [Fact]
        public void ConfigurationAreasAreReadChangedAndWrittenBackWithoutOverlap()
        {
            using (var dev = StandIn.Start("kl.map"))
            {
                var device = (KlDevice)Connect(dev, typeof(KlDevice));
                Run(device.ConfigRs485);
                Assert.Equal(new ushort[] { 2, 3 }, device.ConfigRs485.Value.Words.Take(2));
                ushort[][] areas =
                {
                    device.ConfigUSB.Value.Words, device.ConfigRs485.Value.Words, device.ConfigRequest.Value.Words,
                    device.CalibrovkaAnalog.Value.Words, device.CalibrovkaGister.Value.Words
                };
                for (int i = 0; i < areas.Length; i++)
                    for (int j = 0; j < areas[i].Length; j++)
                        areas[i][j] = (ushort)(0x100 * (i + 1) + j);
                Run(device.ConfigUSB, true);
                Run(device.ConfigRs485, true);
                Run(device.ConfigRequest, true);
                Run(device.CalibrovkaAnalog, true);
                Run(device.CalibrovkaGister, true);
                foreach (ushort[] area in areas)
                    Array.Clear(area, 0, area.Length);
                Run(device.ConfigUSB);
                Run(device.ConfigRs485);
                Run(device.ConfigRequest);
                Run(device.CalibrovkaAnalog);
                Run(device.CalibrovkaGister);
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
                var device = (MLK.MLK)Connect(dev, typeof(MLK.MLK));
                Run(device.SysJournalHeader);
                Assert.Equal(2, device.SysJournalHeader.Value.CountRecord);
                MemoryEntity<Journal> journal = device.GetJournal("Системный журнал", "Системный журнал", 2, 0x3802);
                Run(journal);
                JournalRecord[] records = journal.Value.Records;
                Assert.Equal("Сообщение 3 (текст не задан)", Strings.SysJournalMessages[records[0].Index]);
                Assert.Equal("15.6.2025 12:30:45", records[0].Date);
                Assert.Equal("15.06.0025 12:30:45", records[0].DateString);
                Assert.Equal("7", records[0].Value);
                Assert.Equal("нажат сброс", records[1].Value);
                Run(device.LogicJournalHeader);
                journal = device.GetJournal("Журнал логики", "Журнал логики", device.LogicJournalHeader.Value.CountRecord, 0x4802);
                Run(journal);
                Assert.Equal("42", journal.Value.Records.Single().Value);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void LogicProgramAndSignatureAreReadAndWrittenBack()
        {
            using (var dev = StandIn.Start("kl.map"))
            {
                var device = (KlDevice)Connect(dev, typeof(KlDevice));
                // The logic program tab of the form holds the program entity sized by the form (4096 words at 0x8000).
                using (var form = new KlLogicProgramm(device))
                {
                    var program = (MemoryEntity<SomeStruct>)form.Controls.OfType<TabControl>().Single().TabPages[0].Tag;
                    Run(program);
                    Assert.Equal(new ushort[] { 0x1234, 0x5678, 0x9ABC }, program.Value.Values.Take(3));
                    device.MB.AddQuery(new Query { name = "change", device = 1, func = 16, priority = 10, dataStart = 0x8001, writeBuffer = new ushort[] { 0xDEAD } });
                    Run(program, true);
                    Run(program);
                    Assert.Equal(0x5678, program.Value.Values[1]);
                }
                MemoryEntity<SomeStruct> signature = device.Signature;
                Run(signature);
                Assert.Equal(new ushort[] { 0x11, 0x22, 0x33 }, signature.Value.Values.Take(3));
                signature.Value.Values[127] = 0x7F;
                Run(signature, true);
                signature = device.Signature;
                Run(signature);
                Assert.Equal(0x7F, signature.Value.Values[127]);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void QueryCountAndListAreReadAndWritten()
        {
            using (var dev = StandIn.Start("mlk.map"))
            {
                var device = (MLK.MLK)Connect(dev, typeof(MLK.MLK));
                Run(device.QueryCount);
                Run(device.ConfigRequest);
                Assert.Equal(2, device.QueryCount.Value.CountNumber);
                Assert.Equal(new ushort[] { 0x0102, 0x0004, 0x0000, 0x0008 }, device.ConfigRequest.Value.Words.Take(4));
                device.QueryCount.Value.CountNumber = 3;
                device.ConfigRequest.Value.Words[63] = 0x3F;
                Run(device.QueryCount, true);
                Run(device.ConfigRequest, true);
                device.QueryCount.Value.CountNumber = 0;
                device.ConfigRequest.Value.Words[63] = 0;
                Run(device.QueryCount);
                Run(device.ConfigRequest);
                Assert.Equal(3, device.QueryCount.Value.CountNumber);
                Assert.Equal(0x3F, device.ConfigRequest.Value.Words[63]);
                device.MB.Dispose();
            }
        }
    }
}

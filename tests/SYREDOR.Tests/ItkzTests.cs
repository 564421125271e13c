using System;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ITKZ;
using ITKZ.Structures;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.MBServer;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>Issue 6: ИТКЗ (part 009) against the stand-in (map itkz.map).</summary>
    public class ItkzTests
    {
        /// <summary>Connects the way DeviceManager does (Modbus TCP) and builds the device as DeviceManager does.</summary>
        private static Itkz Connect(StandIn dev)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 1000 };
            socket.Connect("127.0.0.1", dev.Port);
            var mb = new Modbus();
            mb.SetNetworkConnection(socket, ModbusType.ModbusTcp);
            return new Itkz(mb) { DeviceNumber = 1 };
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
        }

        private static string ReadVersion(Itkz device)
        {
            var read = new ManualResetEvent(false);
            SYREDOR.Devices.Handler ok = s => read.Set();
            device._versionOk += ok;
            device.LoadVersion(device);
            Assert.True(read.WaitOne(15000));
            device._versionOk -= ok;
            return device.DeviceVersion;
        }

        [Fact]
        public void VersionIsReadAlsoWithHexLettersAndShortWords()
        {
            using (var dev = StandIn.Start("itkz.map"))
            {
                Itkz device = Connect(dev);
                Assert.Equal("4.6.0", ReadVersion(device));
                Assert.Equal("ITKZ", device.DeviceType);
                foreach (Type form in device.Forms)
                    using (var f = (Form)Activator.CreateInstance(form, device))
                        Assert.NotEqual("", f.Text);
                foreach (var (word, version) in new[] { (0x04A0, "4.10.0"), (0x0046, "0.4.6"), (0, "1.0.0") })
                {
                    device.Version.Value.Word = (ushort)word;
                    Run(device.Version, true);
                    Assert.Equal(version, ReadVersion(device));
                }
                device.MB.Dispose();
            }
        }

        [Fact]
        public void AddressAndSpeedAreReadAndWritten()
        {
            using (var dev = StandIn.Start("itkz.map"))
            {
                Itkz device = Connect(dev);
                Run(device.NumAndDeviceSpeed2);
                NumAndSpeedDevice2 config = device.NumAndDeviceSpeed2.Value;
                Assert.Equal(1, config.DvNum);
                Assert.Equal("38400", config.BaundRate);
                // Address and speed are set one after the other; neither may reset the other.
                config.BaundRate = "115200";
                config.DvNum = 7;
                Run(device.NumAndDeviceSpeed2, true);
                device.Accept.Value.Word = 1;
                Run(device.Accept, true);
                config.InitStruct(new byte[2]);
                Run(device.NumAndDeviceSpeed2);
                Assert.Equal(7, config.DvNum);
                Assert.Equal("115200", config.BaundRate);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void MeasurementsAreRead()
        {
            using (var dev = StandIn.Start("itkz.map"))
            {
                Itkz device = Connect(dev);
                Run(device.Measuring);
                ItkzMeasuringStruct m = device.Measuring.Value;
                Assert.Equal(new ushort[] { 120, 118, 121, 250, 260 }, new[] { m.IaValue, m.IbValue, m.IcValue, m.IaMaxValue, m.IcMaxValue });
                // Status bit 3 set means an internal fault: the fault relay is shown as not healthy.
                Assert.False(m.StatusSI[3]);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void AcknowledgeIsWritten()
        {
            using (var dev = StandIn.Start("itkz.map"))
            {
                Itkz device = Connect(dev);
                device.Kvitirovanie.Value.Word = 2;
                Run(device.Kvitirovanie, true);
                Run(device.MeasuringCommand);
                Assert.Equal(2, device.MeasuringCommand.Value.Word);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void CalibrationMeasurementsAreReadAndCoefficientsEncoded()
        {
            using (var dev = StandIn.Start("itkz.map"))
            {
                Itkz device = Connect(dev);
                Run(device.MeasuringStructCalibrate);
                Assert.Equal(120, device.MeasuringStructCalibrate.Value.IaValue);
                device.MB.Dispose();
            }
            var k = new CalibrateCoefficients { Ka1 = -1.25, Kc3 = 1.5 };
            ushort[] words = k.GetValues();
            Assert.Equal(new ushort[] { 0x9400, 0x1800 }, new[] { words[0], words[8] });
            k.InitStruct(new byte[] { 0x00, 0x94 });
            Assert.Equal(-1.25, k.Ka1);
        }
    }
}

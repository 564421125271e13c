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
    /// <summary>ИТКЗ (ITKZ) against the stand-in (map itkz.map).</summary>
    public class ItkzTests
    {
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
                Itkz device = dev.Connect<Itkz>();
                Assert.Equal("4.6.0", ReadVersion(device));
                Assert.Equal("ITKZ", device.DeviceType);
                foreach (Type form in device.Forms)
                    using (var f = (Form)Activator.CreateInstance(form, device))
                        Assert.NotEqual("", f.Text);
                foreach (var (word, version) in new[] { (0x04A0, "4.10.0"), (0x0046, "0.4.6"), (0, "1.0.0") })
                {
                    device.Version.Value.Word = (ushort)word;
                    StandIn.Run(device.Version, true);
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
                Itkz device = dev.Connect<Itkz>();
                StandIn.Run(device.NumAndDeviceSpeed2);
                NumAndSpeedDevice2 config = device.NumAndDeviceSpeed2.Value;
                Assert.Equal(1, config.DvNum);
                Assert.Equal("38400", config.BaundRate);
                // Address and speed are set one after the other; neither may reset the other.
                config.BaundRate = "115200";
                config.DvNum = 7;
                StandIn.Run(device.NumAndDeviceSpeed2, true);
                device.Accept.Value.Word = 1;
                StandIn.Run(device.Accept, true);
                config.InitStruct(new byte[2]);
                StandIn.Run(device.NumAndDeviceSpeed2);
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
                Itkz device = dev.Connect<Itkz>();
                StandIn.Run(device.Measuring);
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
                Itkz device = dev.Connect<Itkz>();
                device.Kvitirovanie.Value.Word = 2;
                StandIn.Run(device.Kvitirovanie, true);
                StandIn.Run(device.MeasuringCommand);
                Assert.Equal(2, device.MeasuringCommand.Value.Word);
                device.MB.Dispose();
            }
        }

        [Fact]
        public void CalibrationMeasurementsAreReadAndCoefficientsEncoded()
        {
            using (var dev = StandIn.Start("itkz.map"))
            {
                Itkz device = dev.Connect<Itkz>();
                StandIn.Run(device.MeasuringStructCalibrate);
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

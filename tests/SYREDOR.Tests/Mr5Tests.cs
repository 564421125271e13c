using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.MBServer;
using SYREDOR.MDO.MdoJournal.Structures;
using SYREDOR.MR100.Calibrate.Structures;
using SYREDOR.MR5;
using SYREDOR.MR5.v55.SystemJournal;
using SYREDOR.MR5.v55.SystemJournal.Structures;
using SYREDOR.MR5.v70.Configuration.Structures.MeasuringTransformer;
using SYREDOR.MR5.v70.Measuring.Structures;
using SYREDOR.MR5.v70.Oscilloscope.HelpClasses;
using SYREDOR.MR5.v70.Oscilloscope.Loaders;
using SYREDOR.MR5.v70.Oscilloscope.Structures;
using Unicon.Common.Connection;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>Issue 9: МПЗ-03 (014) oscillograms, measurements and journal against the stand-in (map mpz03), the MDO
    /// journal (012) and the MR100 calibration structures (015).</summary>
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
                device.MB.Dispose();
            }
        }

        [Fact]
        public void OscJournalIsReadRecordByRecordUntilTheFirstEmptyOne()
        {
            using (var dev = StandIn.Start("mpz03.map"))
            {
                MPZ03 device = dev.Connect<MPZ03>();
                var loader = new OscJournalLoader(device);
                var done = new ManualResetEvent(false);
                loader.AllJournalReadOk += () => done.Set();
                loader.ReadJournalFail += () => done.Set();

                loader.StartReadJournal();

                Assert.True(done.WaitOne(15000));
                Assert.Equal(2, loader.RecordNumber);
                Assert.Equal(new object[] { "1(посл.)", "14.06.25", "10:20:30.50", "I>", 40, 0, 100, "740", 500, 20, (ushort)16 },
                    loader.OscRecords[0].GetRecord);
                Assert.Equal(new object[] { "2", "15.06.25", "11:00:05.07", "I>>", 120, 0, 507880, "509800 [1896]", 1096, 60, (ushort)16 },
                    loader.OscRecords[1].GetRecord);
                loader.Close();
                device.MB.Dispose();
            }
        }

        /// <summary>The stand-in serves one page (word i = i) whose word 0 keeps the page number written.</summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void OscillogramIsReadPageByPageAndAlignedToItsStart(int record)
        {
            using (var dev = StandIn.Start("mpz03.map"))
            {
                MPZ03 device = dev.Connect<MPZ03>();
                var loader = new OscPageLoader(device);
                var done = new ManualResetEvent(false);
                loader.OscReadSuccessful += () => done.Set();

                loader.StartRead(Record(record));

                Assert.True(done.WaitOne(30000));
                // Samples before the fault start at begin - (len - after) * 16: ring word 180, or 136 of page 0.
                IEnumerable<int> expected = record == 0
                    ? Enumerable.Range(180, 560).Concat(Enumerable.Range(100, 80))
                    : Enumerable.Range(136, 888).Concat(new[] { 1 }).Concat(Enumerable.Range(1, 871))
                        .Concat(Enumerable.Range(1000, 24)).Concat(Enumerable.Range(0, 136));
                Assert.Equal(record == 0 ? 1 : 3, loader.PagesCount);
                Assert.Equal(expected.Select(i => (ushort)i), loader.ResultArray);
                loader.Close();
                device.MB.Dispose();
            }
        }

        [Fact]
        public void OscillogramIsSavedAsComtradeFilesAndLoadedBack()
        {
            // Two samples: Ia, Ib, Ic, In, Ua, Ub, Uc, Un (32768 = 0), then 8 words of discretes.
            ushort[] words =
            {
                33768, 31768, 32768, 32868, 34768, 30768, 32768, 32769, 0x0001, 0, 0, 0, 0, 0, 0, 0x8000,
                32768, 32768, 32768, 32768, 32768, 32768, 32768, 32768, 0x0002, 0, 0, 0, 0, 0, 0, 0,
            };
            var measure = Struct<MeasureTransStructV70>(100, 64, 25600, 0x8000 | 256);
            var list = new CountingListV70(words, Record(0), measure);
            string path = Path.Combine(Path.GetTempPath(), "mpz03-osc-" + Guid.NewGuid().ToString("N"));
            try
            {
                list.Save(path);
                CountingListV70 loaded = CountingListV70.Load(path);

                Assert.Equal(2, loaded.Count);
                Assert.Equal(20, loaded.Alarm);
                for (int i = 0; i < 4; i++)
                {
                    Assert.Equal(list.Currents[i], loaded.Currents[i], new DoubleTolerance());
                    Assert.Equal(list.Voltages[i], loaded.Voltages[i], new DoubleTolerance());
                }
                Assert.Equal(list.Discrets, loaded.Discrets);
                Assert.Equal(new ushort[] { 1, 0 }, loaded.Discrets[0]);
                Assert.Equal(new ushort[] { 1, 0 }, loaded.Discrets[127]);
            }
            finally
            {
                foreach (string ext in new[] { "hdr", "cfg", "dat" })
                    File.Delete(Path.ChangeExtension(path, ext));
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
        public void SystemJournalV55IsDecodedFromTheRecordsRead()
        {
            // What the 128 slots (8 words every 16) give: the records one after another.
            var words = new ushort[128 * 8];
            new ushort[] { 5, 25, 6, 14, 10, 20, 30, 7 }.CopyTo(words, 0);
            new ushort[] { 150, 25, 6, 14, 10, 21, 0, 0 }.CopyTo(words, 8);
            var journal = Struct<SystemJournalStructV55>(words);

            SystemJournalRecordStructV55[] records = journal.Records;
            Assert.Equal(StringsSj.SystemJournalMessages[5], records[0].GetRecordMessage);
            Assert.Equal("14.06.25 10:20:30,07", records[0].GetRecordTime);
            Assert.Equal("СООБЩЕНИЕ СПЛ N 2", records[1].GetRecordMessage);
            Assert.False(records[1].IsEmpty);
            Assert.True(records[2].IsEmpty);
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

using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SchemeEditorSystem.compiler;
using Unicon.Common.Connection;
using VELLATEC.MR771;
using VELLATEC.UDZT;
using VELLATEC.VELLATECMr731;
using VELLATEC.СompilationScheme.Compilers;
using Xunit;

namespace SYREDOR.Tests
{
    public class CompilerTests
    {
        /// <summary>The words of the logic.md §4 example after the 32-word header: in, in, AND(var0, !var1), out, EXIT.</summary>
        private static readonly ushort[] ExampleCode = { 2, 3, 0, 2, 4, 1, 518, 2, 0, 32769, 5, 0, 2, 1 };

        private static string HeaderText(ushort[] image)
        {
            return Encoding.ASCII.GetString(image.Skip(10).Take(22).ToArray().TOBYTES(false));
        }

        /// <summary>The example with a second AND fed twice by the first one's output: 17 code words, 4 variables.</summary>
        private static TestSheet Example17()
        {
            var sheet = new TestSheet();
            sheet.AddBlock(TestSheet.InOut("in", 10, 10, 3));
            sheet.AddBlock(TestSheet.InOut("in", 10, 20, 4));
            sheet.AddBlock(TestSheet.Block("&", "MultInp2Out", 60, 10, 2, 2));
            sheet.AddBlock(TestSheet.Block("&", "MultInp2Out", 100, 10, 2));
            sheet.AddBlock(TestSheet.InOut("out", 140, 10, 0));
            sheet.Wire(35, 20, 60, 20);
            sheet.Wire(35, 30, 60, 25);
            sheet.Wire(80, 20, 100, 20, 100, 25);
            sheet.Wire(120, 20, 140, 20);
            return sheet;
        }

        [Fact]
        public void Mr771CompilesTheExampleAndWritesItsFiles()
        {
            var compiler = new NewLogicCompiler("MR771");
            compiler.ResetCompiller();
            compiler.AddSource("LogicProg", TestSheet.Example());
            ushort[] image = compiler.Make("MR771", 1.02);

            Assert.Equal(4096, image.Length);
            Assert.Equal(1234, image[0]);
            Assert.Equal(44, image[8]);
            Assert.Equal("MR771 LOGIKA PROG VER. 00001 SUBVER. 00002  ", HeaderText(image));
            Assert.Equal(ExampleCode, image.Skip(32).Take(ExampleCode.Length));
            Assert.All(image.Skip(32 + ExampleCode.Length).Take(4095 - 32 - ExampleCode.Length), w => Assert.Equal(0, w));
            Assert.Equal(3, compiler.GetRamRequired());

            string folder = Path.GetDirectoryName(Application.ExecutablePath);
            byte[] bin = File.ReadAllBytes(Path.Combine(folder, "logic.bin"));
            Assert.Equal(8192, bin.Length);
            Assert.Equal(image[4095], bin[8190] | bin[8191] << 8);
            Assert.Equal(CRC16.CalcCrcFast(bin, 8190), bin[8190] << 8 | bin[8191]);
            Assert.Contains("AND(2,var0:0x0000,!var1:0x0001,var2:0x0002);", File.ReadAllText(Path.Combine(folder, "logic.asm")));
        }

        [Fact]
        public void TimerTimeIsReadInTheCultureTheDialogWroteIt()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                var sheet = new TestSheet();
                sheet.AddBlock(TestSheet.InOut("in", 10, 10, 3));
                var timer = TestSheet.Block("T", "TimeInverseInOut", 60, 10, 1);
                timer.userData["timerType"] = "1";
                timer.userData["time"] = "1,5";
                sheet.AddBlock(timer);
                sheet.AddBlock(TestSheet.InOut("out", 100, 10, 0));
                sheet.Wire(35, 20, 60, 20);
                sheet.Wire(80, 20, 100, 20);

                var compiler = new NewLogicCompiler("MR771");
                compiler.AddSource("LogicProg", sheet);
                ushort[] image = compiler.Make("MR771", 1.02);
                Assert.Equal(new ushort[] { 2, 3, 0, 268, 1, 0, 150, 0, 0, 5, 0, 1, 1 }, image.Skip(32).Take(13));

                // 0,29 × 100 is just below 29 in floating point; the step count is rounded, not cut.
                sheet.BlockManager.GetBlockList().Single(b => b.Desc.TypeElem == "T").Desc.userData["time"] = "0,29";
                var udzt = new Mr801Compiler("MR801", 2.0);
                udzt.AddSource("LogicProg", sheet);
                Assert.Equal(29, udzt.Make()[38]);
                compiler = new NewLogicCompiler("MR771");
                compiler.AddSource("LogicProg", sheet);
                Assert.Equal(29, compiler.Make("MR771", 1.02)[38]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Mr801CompilesListsAndDecompilesTheExample()
        {
            var compiler = new Mr801Compiler("MR801", 2.0);
            compiler.AddSource("LogicProg", TestSheet.Example());
            ushort[] image = compiler.Make();
            Assert.Equal(4096, image.Length);
            Assert.Equal("MR801 LOGIKA PROG VER. 00001 SUBVER. 00001  ", HeaderText(image));
            Assert.Equal(ExampleCode, image.Skip(32).Take(ExampleCode.Length));

            string asm = Path.Combine(Path.GetTempPath(), "mr801-logic.asm");
            compiler.SaveLogicInFile(asm);
            Assert.Contains("CODE 0x0026: AND(var2:0x0002,var0:0x0000,!var1:0x0001);", File.ReadAllText(asm));
            Assert.Equal(image, File.ReadAllBytes(asm.Replace(".asm", ".bin")).ToUshorts());
            Assert.Equal(3, compiler.GetRamRequired());

            // Back from the image to a scheme, whose lines are drawn the way a host does after loading.
            var sheet = new TestSheet("MR801");
            new Mr801Compiler("MR801", 2.0).SetSchemeOnBin(sheet, image);
            sheet.DrawLines();
            var blocks = sheet.BlockManager.GetBlockList();
            Assert.Equal(new[] { "in", "in", "&", "out" }, blocks.Select(b => b.Desc.TypeElem));
            Assert.Equal("4", blocks[1].Desc.userData["inOutType"]);
            Assert.False(sheet.Analyse());
            var again = new Mr801Compiler("MR801", 2.0);
            again.AddSource("LogicProg", sheet);
            Assert.Equal(image, again.Make());
        }

        [Fact]
        public void DecompileKeepsHighAddressesAndStartsEachReadAfresh()
        {
            var compiler = new Mr801Compiler("MR801", 2.0);
            var example = TestSheet.Example();
            for (int i = 0; i < 87; i++) compiler.AddSource("LogicProg", example);
            var sheet = new TestSheet("MR801");
            new Mr801Compiler("MR801", 2.0).SetSchemeOnBin(sheet, compiler.Make());
            var and = sheet.BlockManager.GetBlockList().Last(b => b.Desc.TypeElem == "&");
            Assert.Equal(new[] { "260", "258", "259" }, and.Desc.listPinDesc.Select(p => p.PinName));

            var small = new Mr801Compiler("MR801", 2.0);
            small.AddSource("LogicProg", example);
            var second = new Mr801Compiler("MR801", 2.0);
            second.SetSchemeOnBin(new TestSheet("MR801"), small.Make());
            second.SaveLogicInFile(Path.Combine(Path.GetTempPath(), "mr801-read.asm"));
            Assert.Equal(3, second.GetRamRequired());
        }

        [Fact]
        public void Mr731CompilesTheExample()
        {
            var compiler = new MR731CD();
            compiler.AddSource("LogicProg", TestSheet.Example());
            ushort[] image = compiler.Make(1.0);
            Assert.Equal(4096, image.Length);
            Assert.Equal(1234, image[0]);
            Assert.Equal(ExampleCode, image.Skip(32).Take(ExampleCode.Length));
            Assert.Equal(46, compiler.GetRomRequired());
        }

        [Fact]
        public void DiscreteCompilersGiveThe1024WordImages()
        {
            foreach (string device in new[] { "MR600", "MR5" })
            {
                var compiler = new Compiler(device);
                compiler.AddSource("LogicProg", TestSheet.Example(device));
                ushort[] image = compiler.Make();
                Assert.Equal(1024, image.Length);
                Assert.Equal(new ushort[] { 2, 3, 0, 2, 4, 1, 517, 2, 0, 32769, 4, 0, 2, 0 }, image.Take(14));
                byte[] bin = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "logic.bin"));
                Assert.Equal(2048, bin.Length);
                Assert.Equal(image[1023], bin[2046] | bin[2047] << 8);
            }
        }

        [Fact]
        public void MonitoringShowsReadValuesOnTheWires()
        {
            var sheet = TestSheet.Example();
            var compiler = new NewLogicCompiler("MR771");
            compiler.AddSource("LogicProg", sheet);
            compiler.Make("MR771", 1.02);
            var discreteSheet = TestSheet.Example("MR600");
            var discrete = new Compiler("MR600");
            discrete.AddSource("LogicProg", discreteSheet);
            discrete.Make();

            compiler.UpdateVol(new ushort[] { 1, 0, 1 });
            discrete.DiskretUpdateVol(new ushort[] { 0x80, 0, 0x80 });
            foreach (var monitored in new[] { sheet, discreteSheet })
            {
                monitored.StartDebugMode();
                using (var bitmap = new Bitmap(300, 200))
                using (var g = Graphics.FromImage(bitmap))
                {
                    monitored.DrawSchematic(g, false, false, TestSheet.AppState.ST_INACTIVE, 0, 0, 0, 0);
                    Assert.Equal(Color.Green.ToArgb(), bitmap.GetPixel(45, 20).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(45, 30).ToArgb());
                    Assert.Equal(Color.Green.ToArgb(), bitmap.GetPixel(90, 20).ToArgb());
                }
            }
        }

        [Fact]
        public void ImageWithNoRoomForTheCrcIsRefusedAndAnInvalidSchemeIsNotCompiled()
        {
            // 32 header words + 239 sheets of 17 words + EXIT = 4096: the CRC would overwrite EXIT.
            var sheet = Example17();
            var mr771 = new NewLogicCompiler("MR771");
            var mr801 = new Mr801Compiler("MR801", 2.0);
            var mr731 = new MR731CD();
            for (int i = 0; i < 239; i++)
            {
                mr771.AddSource("LogicProg", sheet);
                mr801.AddSource("LogicProg", sheet);
                mr731.AddSource("LogicProg", sheet);
            }
            Assert.Empty(mr771.Make("MR771", 1.02));
            Assert.Empty(mr801.Make());
            Assert.Empty(mr731.Make(1.0));

            // 48 sheets of 17 words + 16 of 13 fill the 1024-word discrete image exactly.
            var discrete = new Compiler("MR600");
            var example = TestSheet.Example("MR600");
            for (int i = 0; i < 48; i++) discrete.AddSource("LogicProg", sheet);
            for (int i = 0; i < 16; i++) discrete.AddSource("LogicProg", example);
            Assert.Empty(discrete.Make());

            var invalid = new TestSheet();
            invalid.AddBlock(TestSheet.Block("&", "MultInp2Out", 60, 10, 2));
            Assert.Throws<CompileLogicException>(() => new NewLogicCompiler("MR771").AddSource("LogicProg", invalid));
        }
    }

    internal static class WordExtensions
    {
        public static ushort[] ToUshorts(this byte[] bytes)
        {
            return Enumerable.Range(0, bytes.Length / 2).Select(i => (ushort)(bytes[2 * i] | bytes[2 * i + 1] << 8)).ToArray();
        }
    }
}

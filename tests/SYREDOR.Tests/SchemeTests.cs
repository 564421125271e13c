using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using SchemeEditorSystem;
using SchemeEditorSystem.compiler;
using SchemeEditorSystem.descriptors;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>
    /// A sheet driven the way a user drives it: mouse presses on the panel (sheet units at scale 1).
    /// </summary>
    internal class TestSheet : SchematicSystem
    {
        public TestSheet(string device = "MR771") : base("Лист1", SheetFormat.A4_L, device, null)
        {
        }

        public void Press(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
            OnMouseUp(new MouseEventArgs(button, 1, x, y, 0));
        }

        public void Drag(int x, int y, int toX, int toY)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, toX, toY, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, toX, toY, 0));
        }

        public void DoubleClick(int x, int y)
        {
            OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, x, y, 0));
        }

        /// <summary>"Добавить линию", a left press on each point, a right press to end the line and one to leave line mode.</summary>
        public void Wire(params int[] xy)
        {
            AddLine();
            for (int i = 0; i < xy.Length; i += 2) Press(xy[i], xy[i + 1]);
            Press(0, 0, MouseButtons.Right);
            Press(0, 0, MouseButtons.Right);
        }

        public static BlockDesc Block(string type, string propType, int x, int y, int inputs, params int[] inverted)
        {
            var desc = new BlockDesc { TypeElem = type, group = "Простая логика", propType = propType, description = type, name = type, posX = x, posY = y };
            for (int i = 1; i <= inputs; i++) desc.AddPin("", inverted.Contains(i) ? PinType.PT_INVERSE : PinType.PT_DIRECT, PinOrientation.PO_LEFT, i);
            desc.AddPin("", PinType.PT_DIRECT, PinOrientation.PO_RIGHT, 1);
            return desc;
        }

        public static BlockDesc InOut(string type, int x, int y, int inOutType, int baseNum = 0)
        {
            var desc = new BlockDesc { TypeElem = type, group = "Разъёмы", propType = "InOutElements", description = type, name = type, posX = x, posY = y };
            desc.AddPin("", PinType.PT_DIRECT, type == "in" ? PinOrientation.PO_RIGHT : PinOrientation.PO_LEFT, 1);
            if (type == "in") desc.userData["baseNum"] = baseNum.ToString();
            desc.userData["inOutType"] = inOutType.ToString();
            return desc;
        }

        /// <summary>
        /// The example of logic.md §4: in(base 0, type 3) → var0, in(type 4) → var1, &amp;(var0, !var1) → var2,
        /// out(type 0) ← var2. Pins: in at (35,20) and (35,30), &amp; inputs (60,20) (60,25), output (80,20), out (100,20).
        /// </summary>
        public static TestSheet Example(string device = "MR771")
        {
            var sheet = new TestSheet(device);
            sheet.AddBlock(InOut("in", 10, 10, 3));
            sheet.AddBlock(InOut("in", 10, 20, 4));
            sheet.AddBlock(Block("&", "MultInp2Out", 60, 10, 2, 2));
            sheet.AddBlock(InOut("out", 100, 10, 0));
            sheet.Wire(35, 20, 60, 20);
            sheet.Wire(35, 30, 60, 25);
            sheet.Wire(80, 20, 100, 20);
            return sheet;
        }

        public string CompileXml()
        {
            var text = new StringWriter();
            using (var writer = new XmlTextWriter(text)) GetCompileData(writer);
            return text.ToString();
        }
    }

    public class SchemeTests
    {
        private static string SaveSheet(SchematicSystem sheet, string device)
        {
            var text = new StringWriter();
            using (var writer = new XmlTextWriter(text)) sheet.WriteXml(writer, device);
            return text.ToString();
        }

        private static XmlTextReader Reader(string xml)
        {
            return new XmlTextReader(new StringReader(xml)) { WhitespaceHandling = WhitespaceHandling.None };
        }

        [Fact]
        public void DrawnSchemeIsEditedMovedCopiedAndUndone()
        {
            var sheet = TestSheet.Example();
            Assert.False(sheet.Analyse());

            // Drag the AND block down by 20: its wires follow its pins.
            sheet.Drag(70, 20, 70, 40);
            Assert.Equal(30, sheet.BlockManager.GetBlockList()[2].Desc.posY);
            Assert.False(sheet.Analyse());

            sheet.Press(70, 40);
            sheet.DeleteEvent();
            Assert.Equal(3, sheet.BlockManager.GetBlockList().Count);
            Assert.True(sheet.Analyse());
            sheet.Undo();
            Assert.Equal(4, sheet.BlockManager.GetBlockList().Count);
            Assert.False(sheet.Analyse());
            sheet.Redo();
            Assert.Equal(3, sheet.BlockManager.GetBlockList().Count);
            sheet.Undo();

            // Ctrl+C / Ctrl+V of the selected out block through the buffer file.
            sheet.Press(105, 20);
            sheet.CopyFromXML();
            sheet.PasteFromXML();
            File.Delete("bsbglbeb.buf");
            var blocks = sheet.BlockManager.GetBlockList();
            Assert.Equal(5, blocks.Count);
            Assert.Equal(new[] { 110, 20 }, new[] { blocks[4].Desc.posX, blocks[4].Desc.posY });

            int width = sheet.Width;
            sheet.ZoomInEvent();
            Assert.True(sheet.Width > width);
        }

        [Fact]
        public void CutCanBeUndone()
        {
            var sheet = new TestSheet();
            sheet.AddBlock(TestSheet.Block("&", "MultInp2Out", 20, 20, 2));
            sheet.AddBlock(TestSheet.Block("|", "MultInp2Out", 60, 20, 2));
            sheet.CutFromXML();
            File.Delete("bsbglbeb.buf");
            Assert.Single(sheet.BlockManager.GetBlockList());
            sheet.Undo();
            Assert.Equal(2, sheet.BlockManager.GetBlockList().Count);
        }

        [Fact]
        public void PropertiesDialogOfTheBlockTypeEditsTheBlock()
        {
            var sheet = new TestSheet();
            sheet.AddBlock(TestSheet.Block("T", "TimeInverseInOut", 20, 20, 1));
            EventHandler fill = null;
            fill = (s, e) =>
            {
                var form = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible && f.Text == "Таймер");
                if (form == null) return;
                Application.Idle -= fill;
                try
                {
                    form.Controls.Find("timerType", true).OfType<ComboBox>().Single().SelectedIndex = 1;
                    form.Controls.Find("time", true)[0].Text = 1.5.ToString();
                    form.Controls.Find("inversionList", true).OfType<CheckedListBox>().Single().SetItemChecked(0, true);
                    form.Controls.Find("okButton", true).OfType<Button>().Single().PerformClick();
                }
                finally
                {
                    if (form.Visible) form.Close();
                }
            };
            Application.Idle += fill;
            sheet.DoubleClick(25, 30);

            var desc = sheet.BlockManager.GetBlockList()[0].Desc;
            Assert.Equal("1", desc.userData["timerType"]);
            Assert.Equal(1.5.ToString(), desc.userData["time"]);
            Assert.Equal(PinType.PT_INVERSE, desc.listPinDesc[0].PinType);
        }

        [Fact]
        public void SheetIsSavedLoadedAndCompressed()
        {
            string xml = SaveSheet(TestSheet.Example(), "MR771");

            var loaded = new TestSheet();
            Assert.False(loaded.ReadXml(Reader(xml), "MR801"));
            Assert.Empty(loaded.BlockManager.GetBlockList());
            Assert.True(loaded.ReadXml(Reader(xml), "MR771"));
            Assert.Equal(4, loaded.BlockManager.GetBlockList().Count);
            Assert.Equal(TestSheet.Example().CompileXml(), loaded.CompileXml());

            var zip = new ZIPCompressor();
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            byte[] packed = zip.Compress(bytes);
            Assert.True(packed.Length < bytes.Length);
            Assert.Equal(bytes, zip.Decompress(packed));
        }

        [Fact]
        public void OpeningASecondSheetShowsItAloneAtItsSavedScale()
        {
            var second = new TestSheet();
            second.AddBlock(TestSheet.Block("&", "MultInp2Out", 60, 10, 2));
            second.ZoomInEvent();
            string xml = SaveSheet(second, "MR771");

            var sheet = TestSheet.Example();
            Assert.True(sheet.ReadXml(Reader(xml), "MR771"));
            Assert.Equal(xml, SaveSheet(sheet, "MR771"));
        }

        [Fact]
        public void AnalyseReportsErrorsAndWritesTheCompileXml()
        {
            var sheet = new TestSheet();
            sheet.AddBlock(TestSheet.InOut("in", 10, 10, 3));
            sheet.AddBlock(TestSheet.Block("&", "MultInp2Out", 60, 10, 2));
            sheet.Wire(35, 20, 60, 20);
            sheet.Wire(80, 20, 100, 20);
            Assert.True(sheet.Analyse());
            var error = Assert.Throws<CompileLogicException>(() => sheet.CompileXml());
            Assert.Equal(LogicErrorFlag.NO_OUTPUT | LogicErrorFlag.POINT_IS_NOT_CONNECTED | LogicErrorFlag.PIN_IS_NOT_CONNECTED, error.Flags);

            Assert.Equal(
                "<root><VariableList><variable name=\"var0\" /><variable name=\"var1\" /><variable name=\"var2\" /></VariableList><BlockList>" +
                "<block type=\"in\"><PinData><Pin name=\"var0\" num=\"1\" side=\"right\" option=\"direct\" /></PinData><UserData><Prop name=\"baseNum\" value=\"0\" /><Prop name=\"inOutType\" value=\"3\" /></UserData></block>" +
                "<block type=\"in\"><PinData><Pin name=\"var1\" num=\"1\" side=\"right\" option=\"direct\" /></PinData><UserData><Prop name=\"baseNum\" value=\"0\" /><Prop name=\"inOutType\" value=\"4\" /></UserData></block>" +
                "<block type=\"&amp;\"><PinData><Pin name=\"var0\" num=\"1\" side=\"left\" option=\"direct\" /><Pin name=\"var1\" num=\"2\" side=\"left\" option=\"inverse\" />" +
                "<Pin name=\"var2\" num=\"1\" side=\"right\" option=\"direct\" /></PinData><UserData /></block>" +
                "<block type=\"out\"><PinData><Pin name=\"var2\" num=\"1\" side=\"left\" option=\"direct\" /></PinData><UserData><Prop name=\"inOutType\" value=\"0\" /></UserData></block>" +
                "</BlockList></root>",
                TestSheet.Example().CompileXml());
        }

        [Fact]
        public void InOutBlockWithoutASignalStopsTheCompile()
        {
            var sheet = TestSheet.Example();
            sheet.BlockManager.GetBlockList()[3].Desc.userData.Remove("inOutType");
            Assert.Throws<Exception>(() => sheet.CompileXml());
            sheet.CloseInvalidListForm();
        }

        [Fact]
        public void SheetIsDrawnForPrinting()
        {
            var sheet = TestSheet.Example();
            using (var bitmap = new Bitmap(600, 400))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                sheet.DrawIntoGraphic(g, 2f);
                // The wire from the AND output (80,20) to the out block (100,20), at scale 2.
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(180, 40).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(180, 60).ToArgb());
            }
        }

        [Fact]
        public void MovedWirePhantomIsTheWireUnderTheMouse()
        {
            var sheet = TestSheet.Example();
            sheet.Press(90, 20);
            using (var bitmap = new Bitmap(400, 300))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                sheet.DrawDrag(g, SchematicSystem.AppState.ST_MOVEONE, 0, 0, 0, 50);
                Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(90, 70).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(45, 70).ToArgb());
            }
        }

        [Fact]
        public void FanOutNetIsRebuiltAsOneWire()
        {
            var sheet = new TestSheet();
            var source = TestSheet.InOut("in", 10, 10, 1);
            source.listPinDesc[0].PinName = "5";
            var and = TestSheet.Block("&", "MultInp2Out", 60, 10, 2);
            and.listPinDesc[0].PinName = "5";
            and.listPinDesc[1].PinName = "5";
            and.listPinDesc[2].PinName = "6";
            var output = TestSheet.InOut("out", 100, 10, 0);
            output.listPinDesc[0].PinName = "6";
            sheet.AddBlockDescList(new[] { source, and, output }.ToList(), new[] { "5", "6" }.ToList());
            sheet.DrawLines();
            Assert.False(sheet.Analyse());
        }

        [Fact]
        public void WireDrawnAcrossTheEndOfAnEarlierOneJoinsIt()
        {
            using (var dialogs = new FormsTests.Dialogs())
            {
                var sheet = new TestSheet();
                sheet.Wire(50, 50, 50, 70);
                sheet.Wire(200, 200, 250, 200);
                sheet.Wire(30, 70, 80, 70);
                Assert.Empty(dialogs.Messages);
                Assert.Equal(2, Regex.Matches(SaveSheet(sheet, ""), "<Connection ").Count);
            }
        }

        [Fact]
        public void OnlyABlockOfTheLibraryCanBeDroppedOnTheSheet()
        {
            var sheet = new TestSheet();
            var text = new DragEventArgs(new DataObject("текст"), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            var block = new DragEventArgs(new DataObject(typeof(BlockDesc).ToString(), TestSheet.Block("&", "MultInp2Out", 60, 10, 2)), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            foreach (var drag in new[] { text, block })
                typeof(Control).GetMethod("OnDragEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sheet, new object[] { drag });
            Assert.Equal((DragDropEffects.None, DragDropEffects.Move), (text.Effect, block.Effect));
        }

        [Fact]
        public void DebugViewSkipsAPastedOnePointWire()
        {
            var sheet = new TestSheet();
            File.WriteAllText("bsbglbeb.buf", "<?xml version=\"1.0\"?><SchematicData drawScale=\"1\" sizeX=\"297\" sizeY=\"210\"><BlockList /><ConnList>" +
                                              "<Connection varName=\"v\"><Point posX=\"10\" posY=\"10\" addingPoint=\"True\" /></Connection></ConnList></SchematicData>");
            sheet.StartDebugMode();
            sheet.PasteFromXML();
            File.Delete("bsbglbeb.buf");
            sheet.StopDebugEvent();
        }
    }
}

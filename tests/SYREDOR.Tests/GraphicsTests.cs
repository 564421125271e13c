using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Application = System.Windows.Forms.Application;
using SYREDOR.Devices;
using SYREDOR.Framework.BinFileGraphics;
using SYREDOR.NShape;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>Display graphics: the display file of SYREDOR.Framework and the button shape of SYREDOR.NShape.</summary>
    public class GraphicsTests
    {
        /// <summary>The display editor's button (ButtonBase's constructors are for its shape classes).</summary>
        private sealed class Button : ButtonBase
        {
            public Button(Template template) : base(new ShapeType(), template) { }
        }

        /// <summary>A typed field store over a list: each value must have the type of the next field definition.</summary>
        private sealed class FieldStore : IRepositoryWriter, IRepositoryReader
        {
            private readonly List<EntityFieldDefinition> _fields;
            private int _read;

            public FieldStore(IEnumerable<EntityPropertyDefinition> fields) { _fields = fields.Cast<EntityFieldDefinition>().ToList(); }

            public List<KeyValuePair<string, object>> Values { get; } = new List<KeyValuePair<string, object>>();

            private void Write<T>(T value)
            {
                EntityFieldDefinition field = _fields[Values.Count];
                Assert.True(field.Type == typeof(T), $"{field.Name} is {field.Type.Name}, written {typeof(T).Name}");
                Values.Add(new KeyValuePair<string, object>(field.Name, value));
            }

            public void WriteBool(bool value) => Write(value);
            public void WriteByte(byte value) => Write(value);
            public void WriteString(string value) => Write(value);
            public bool ReadBool() => (bool)Values[_read++].Value;
            public byte ReadByte() => (byte)Values[_read++].Value;
            public string ReadString() => (string)Values[_read++].Value;
        }

        /// <summary>Values of a block's stored properties (ids, sizes, offsets, texts, bytes), for comparing blocks.</summary>
        private static string Fields(object block, params string[] notInFile) =>
            string.Join(" ", block.GetType().GetProperties()
                .Where(p => !p.Name.StartsWith("Position") && !notInFile.Contains(p.Name))
                .Select(p => (p.Name, Value: p.GetValue(block)))
                .Where(p => p.Value is string || p.Value is byte[] || (p.Value != null && p.Value.GetType().IsPrimitive))
                .Select(p => p.Name + "=" + (p.Value is byte[] bytes ? BitConverter.ToString(bytes) : p.Value)));

        [Fact]
        public void DisplayFileFromADrawingReadsBackToTheSameBlocks()
        {
            var type = new ShapeType();
            var main = new Template { Name = "Кнопка", Description = "Основной элемент" };
            var list = new ListBase(type, null) { X = 50, Y = 50, Width = 24, Height = 8, Number = 3, Result = { "OFF", "ON" } };
            var line = new Polyline(type, null) { BindingNumber = 3, Points = { new Point(80, 60), new Point(80, 180) } };
            var picture = new Bitmap(16, 16);
            using (Graphics graphics = Graphics.FromImage(picture)) graphics.Clear(Color.Red);
            var drawing = new ShapeCollection
            {
                new Button(main) { Identity = 0x320, X = 40, Y = 200, Width = 60, Height = 20, Value = 1, Heading = "Switch Q1", CommandCount = 2, UsedCommands = "1,2", CommandIndex = 1, Commands = { "On", "Off" } },
                new Button(main) { Identity = 0x330, X = 120, Y = 200, Width = 60, Height = 20, Value = 2, StrNumber = 3 },
                new Button(main) { Identity = 0x340, X = 200, Y = 200, Width = 60, Height = 20, Value = 3, CommandCount = 1, UsedCommands = "3", CommandIndex = 2, Commands = { "Reset" } },
                new TextBase(type, null) { X = 50, Y = 10, Width = 40, Height = 8, Text = "Hello", Test2 = Color.White.ToArgb() },
                new TextCompositeBase(type, null) { X = 50, Y = 30, Width = 64, Height = 8, Text = "Ia=0000A", IdNumberTemplate = 0x3EE, IdNumberTemplateLength = 4 },
                list,
                new Polyline(type, null) { Points = { new Point(10, 100), new Point(150, 100) } },
                line,
                new DisconnectorSymbol(type, null) { X = 80, Y = 120, Diameter = 20 },
                new Picture(type, new Template { Name = "Картинка" }) { Identity = 0x310, X = 140, Y = 140, Width = 16, Height = 16, Image = new NamedImage { Image = picture } },
            };

            // The display's colour table: 8 backgrounds of id, size and six colours.
            string colors = Path.Combine(Application.StartupPath, "Colors.txt");
            File.WriteAllLines(colors, Enumerable.Range(0, 8).SelectMany(i => new[] { 0x2FF, 16 }.Concat(Enumerable.Range(1, 6).Select(c => Color.FromArgb(i * 30, c * 40, 255 - c * 40).ToArgb()))).Select(v => v.ToString()));
            var written = new BinFileStruct();
            try { written.GetValues(new Device(), drawing); }
            finally { File.Delete(colors); }
            byte[] file = BinFileOperations.StructToBytes(written);
            BinFileStruct read = BinFileOperations.BytesToStruct(file);

            Assert.Equal(written.GM.BlockSize + written.IDD.BlockSize + written.IDM[0].BlockSize + written.IDG[0].BlockSize
                + written.IDT[0].BlockSize + written.IDE.Sum(b => b.BlockSize) + 2, file.Length);
            Assert.Equal(Fields(written.GM), Fields(read.GM));
            Assert.Equal(new[] { written.IDD.IDM, written.IDD.IDG, written.IDD.IDT, written.IDD.IDE }, new[] { read.IDD.IDM, read.IDD.IDG, read.IDD.IDT, read.IDD.IDE });
            // The file keeps the main menu's strings ordered by Value (not stored) and hangs the command menu on its string.
            List<TypeMenu> menus = written.IDM.Single().Menus;
            TypeMenu readMenu = read.IDM.Single().Menus.Single();
            Assert.Equal(Fields(menus[0]), Fields(readMenu));
            Assert.Equal(menus[0].Strings.OrderBy(s => s.Value).Select(s => Fields(s, "Value")), readMenu.Strings.Select(s => Fields(s, "Value")));
            Assert.Equal(menus[0].Strings[0].Texts.Concat<object>(menus[0].Strings[0].Numbers).Concat(menus[0].Strings[0].Lists).Select(b => Fields(b)),
                readMenu.Strings[0].Texts.Concat<object>(readMenu.Strings[0].Numbers).Concat(readMenu.Strings[0].Lists).Select(b => Fields(b)));
            Assert.Equal(new[] { "OFF", "ON " }, readMenu.Strings[0].Lists.Single().Items);
            // The command menus of both command buttons hang on their strings.
            List<TypeMenu> readCommands = readMenu.Strings.Where(s => s.Menu != null).Select(s => s.Menu).ToList();
            Assert.Equal(menus.Skip(1).Select(m => Fields(m)), readCommands.Select(m => Fields(m)));
            Assert.Equal(menus.Skip(1).SelectMany(m => m.Strings).SelectMany(s => s.Texts).Select(t => t.Text),
                readCommands.SelectMany(m => m.Strings).SelectMany(s => s.Texts).Select(t => t.Text));
            // Lines are read back as 0 or 90 degrees; texts of the graphics page are not in the file.
            Element elements = read.IDG.Single().Elements;
            Assert.Equal(written.IDG[0].Elements.Backgrounds.Select(b => Fields(b, "Diagramm")), elements.Backgrounds.Select(b => Fields(b, "Diagramm")));
            Assert.Equal(written.IDG[0].Elements.Lines.Select(b => Fields(b, "Rotation")), elements.Lines.Select(b => Fields(b, "Rotation")));
            Assert.Equal(written.IDG[0].Elements.Texts.Select(b => Fields(b, "Text")), elements.Texts.Select(b => Fields(b, "Text")));
            Assert.Equal(written.IDG[0].Elements.Images.Concat<object>(written.IDG[0].Elements.Circles).Select(b => Fields(b)),
                elements.Images.Concat<object>(elements.Circles).Select(b => Fields(b)));
            Assert.Equal(Fields(written.IDT.Single()), Fields(read.IDT.Single()));
            Assert.Equal(written.IDE.Select(b => Fields(b)), read.IDE.Select(b => Fields(b)));
        }

        /// <summary>Nine pictures alone; ten 3-bit lists (two words of 15 bits) and nine pictures after them.</summary>
        [Fact]
        public void BitAreaGivesEachListAndPictureItsOwnBitsOfOneWord()
        {
            var type = new ShapeType();
            Func<int, Shape> list = i => new ListBase(type, null) { X = 10, Y = 10 + 10 * i, Width = 8, Height = 8, Result = { "0", "1", "2", "3", "4", "5", "6", "7" } };
            Func<int, Shape> picture = i => new DynamicPictureBase(type, new Template { Name = "Лампа" }) { Identity = 0x310, X = 100, Y = 10 + 10 * i, Width = 8, Height = 8 };
            foreach (IEnumerable<Shape> shapes in new[] { Enumerable.Range(0, 9).Select(picture), Enumerable.Range(0, 10).Select(list).Concat(Enumerable.Range(10, 9).Select(picture)) })
            {
                var drawing = new ShapeCollection();
                drawing.AddRange(shapes);
                var info = new DiagramInformation();
                info.GetInfo(drawing);
                Func<int, int> bits = mask => Convert.ToString(mask, 2).Count(c => c == '1');
                foreach (var word in info.DataList.GroupBy(d => d.Item5))
                {
                    Assert.All(word, d => Assert.Equal(d.Item6, bits(d.Item1)));
                    Assert.Equal(word.Sum(d => d.Item6), bits(word.Aggregate(0, (mask, d) => mask | d.Item1)));
                }
            }
        }

        [Fact]
        public void ButtonSavesItsFieldsThroughARepositoryAndLoadsThemBack()
        {
            var button = new Button(new Template())
            {
                IsButton = true, Value = 2, UsedCommands = "1,5,7", Heading = "Q1", CommandCount = 3, CommandIndex = 1, StrNumber = 4,
                Commands = { "a", "b", "c" }
            };
            var store = new FieldStore(ButtonBase.GetPropertyDefinitions(1));
            var copy = new Button(new Template());
            copy.CopyFrom(button);

            ((IEntity)button).SaveFields(store, 1);
            var loaded = new Button(new Template());
            ((IEntity)loaded).LoadFields(store, 1);

            Assert.Equal(ButtonBase.GetPropertyDefinitions(1).Count(), store.Values.Count);
            Assert.Equal(new object[] { true, (byte)2, "1,5,7", "Q1", (byte)3, (byte)1, (byte)4 },
                new object[] { loaded.IsButton, loaded.Value, loaded.UsedCommands, loaded.Heading, loaded.CommandCount, loaded.CommandIndex, loaded.StrNumber });
            Assert.Equal(new[] { "a", "b", "c" }, loaded.Commands);
            Assert.Equal(new[] { "a", "b", "c" }, copy.Commands);
        }
    }
}

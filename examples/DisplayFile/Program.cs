// Example program for the display graphics: draws a small mnemonic scheme with the shapes of the
// display editor (a command button with its menu, a menu button, texts, a number, a list, lines, a circle
// and a picture), builds the display file from it with SYREDOR.Framework's BinFileGraphics and writes it.
// Usage: DisplayFile.exe <file>
using System;
using System.Drawing;
using System.IO;
using SYREDOR.Devices;
using SYREDOR.Framework.BinFileGraphics;
using SYREDOR.NShape;

namespace DisplayFileExample
{
    /// <summary>The display editor's button shape.</summary>
    internal class Button : ButtonBase
    {
        public Button(Template template) : base(new ShapeType(), template) { }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Использование: DisplayFile.exe <файл>");
                return 1;
            }

            var type = new ShapeType();
            var button = new Template { Name = "Кнопка", Description = "Основной элемент" };
            var image = new Bitmap(16, 16);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.Black);
                graphics.FillEllipse(Brushes.Lime, 2, 2, 12, 12);
            }
            var drawing = new ShapeCollection
            {
                new Button(button) { Identity = 0x320, X = 40, Y = 200, Width = 60, Height = 20, IsButton = true, Value = 1, Heading = "Q1", CommandCount = 2, UsedCommands = "1,2", CommandIndex = 1, Commands = { "On", "Off" } },
                new Button(button) { Identity = 0x330, X = 120, Y = 200, Width = 60, Height = 20, IsButton = true, Value = 2, StrNumber = 3 },
                new TextBase(type, null) { X = 50, Y = 10, Width = 48, Height = 8, Text = "Feeder 1", Test2 = Color.White.ToArgb() },
                new TextCompositeBase(type, null) { X = 50, Y = 30, Width = 64, Height = 8, Text = "Ia=0000A", IdNumberTemplate = 0x3EE, IdNumberTemplateLength = 4, Test2 = Color.Yellow.ToArgb() },
                new ListBase(type, null) { X = 50, Y = 50, Width = 24, Height = 8, Number = 3, Result = { "OFF", "ON" }, Bases = { "1", "2" }, Signals = { "D1", "D2" } },
                new Polyline(type, null) { Points = { new Point(10, 100), new Point(150, 100) }, Test2 = Color.White.ToArgb() },
                new Polyline(type, null) { Points = { new Point(80, 60), new Point(80, 180) }, BindingNumber = 3, Test2 = Color.White.ToArgb() },
                new DisconnectorSymbol(type, null) { X = 80, Y = 120, Diameter = 20 },
                new Picture(type, new Template { Name = "Лампа" }) { Identity = 0x310, X = 140, Y = 140, Width = 16, Height = 16, Image = new NamedImage { Image = image } },
            };

            var displayFile = new BinFileStruct();
            displayFile.GetValues(new Device(), drawing);
            byte[] bytes = BinFileOperations.StructToBytes(displayFile);
            File.WriteAllBytes(args[0], bytes);
            Console.WriteLine("Файл дисплея записан: {0}, {1} байт", args[0], bytes.Length);
            return 0;
        }
    }
}

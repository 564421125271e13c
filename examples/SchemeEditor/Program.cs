// Example host for the scheme editor (SchemeEditorSystem): one BSBGLTab sheet in a window, with a block
// library to drag blocks from, a preview of the chosen block and a compile command that runs the
// logic compilers (VELLATEC) on the sheet, as a device's logic form would host them.
// Usage: SchemeEditor.exe [--device MR771] [--version 1.02] [sheet.xml]
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using LANNOLIO;
using SchemeEditorSystem;
using SchemeEditorSystem.descriptors;
using VELLATEC.MR771;
using VELLATEC.UDZT;
using VELLATEC.VELLATECMr731;
using VELLATEC.СompilationScheme.Compilers;

namespace SchemeEditorExample
{
    internal class EditorForm : Form
    {
        private readonly string _device;
        private readonly BSBGLTab _tab;
        private readonly ListBox _library;
        private readonly BlockPreView _preview;
        private readonly ToolStripStatusLabel _status;
        private readonly ToolStripComboBox _compileDevice;
        private readonly ToolStripTextBox _version;

        public EditorForm(string device, double version, string file)
        {
            _device = device;
            Text = "Редактор логики - " + device;
            Size = new Size(1150, 780);

            _tab = new BSBGLTab();
            _tab.InitializeBSBGLSheet("Лист1", SheetFormat.A4_L, device, new Crownwood.Magic.Docking.DockingManager(this));
            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(_tab);

            var blocks = BlockLibrary.Create();
            _library = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            _library.Items.AddRange(blocks.Select(b => (object)new LibraryItem(b)).ToArray());
            _library.SelectedIndexChanged += (s, e) =>
            {
                if (_library.SelectedItem is LibraryItem item) _preview.SetViewElement(new BlockDesc(item.Desc));
            };
            // Dragging a library entry onto the sheet drops a copy of its description there.
            Point pressed = Point.Empty;
            _library.MouseDown += (s, e) => pressed = e.Location;
            _library.MouseMove += (s, e) =>
            {
                int index = _library.IndexFromPoint(pressed);
                if (e.Button != MouseButtons.Left || index < 0) return;
                if (Math.Abs(e.X - pressed.X) < SystemInformation.DragSize.Width && Math.Abs(e.Y - pressed.Y) < SystemInformation.DragSize.Height) return;
                var data = new DataObject(typeof(BlockDesc).ToString(), new BlockDesc(((LibraryItem)_library.Items[index]).Desc));
                _library.DoDragDrop(data, DragDropEffects.Move);
            };
            _preview = new BlockPreView { Dock = DockStyle.Fill };

            var left = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            left.Panel1.Controls.Add(_library);
            left.Panel2.Controls.Add(_preview);
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(left);
            split.Panel2.Controls.Add(tabs);

            var tools = new ToolStrip();
            tools.Items.Add(new ToolStripButton("Открыть...", null, (s, e) => OpenSheet()));
            tools.Items.Add(new ToolStripButton("Сохранить...", null, (s, e) => SaveSheet()));
            tools.Items.Add(new ToolStripSeparator());
            tools.Items.Add(new ToolStripButton("Приблизить", null, (s, e) => _tab.Schematic.ZoomInEvent()));
            tools.Items.Add(new ToolStripButton("Отдалить", null, (s, e) => _tab.Schematic.ZoomOutEvent()));
            tools.Items.Add(new ToolStripSeparator());
            _compileDevice = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            _compileDevice.Items.AddRange(new object[] { "MR771", "MR761", "MR901", "MR801", "MR731", "MR600", "MR5" });
            _compileDevice.SelectedItem = _compileDevice.Items.Contains(device) ? device : "MR771";
            _version = new ToolStripTextBox { Text = version.ToString(System.Globalization.CultureInfo.InvariantCulture), Width = 50 };
            tools.Items.Add(_compileDevice);
            tools.Items.Add(new ToolStripLabel("версия"));
            tools.Items.Add(_version);
            tools.Items.Add(new ToolStripButton("Компилировать", null, (s, e) => Compile()));
            var status = new StatusStrip();
            _status = new ToolStripStatusLabel("Перетащите элемент из списка на лист; двойной щелчок по элементу - его свойства.");
            status.Items.Add(_status);

            Controls.Add(split);
            Controls.Add(tools);
            Controls.Add(status);

            Load += (s, e) =>
            {
                split.SplitterDistance = 260;
                left.SplitterDistance = 380;
                _library.SelectedIndex = 0;
                // A new sheet opens at one pixel per millimetre; four steps make the blocks readable. A file
                // holds its own scale.
                if (file != null) ReadSheet(file);
                else for (int i = 0; i < 4; i++) _tab.Schematic.ZoomInEvent();
            };
        }

        /// <summary>
        /// A sheet file holds the SchematicData element alone, as WriteXml writes it (no XML
        /// declaration): ReadXml reads the first node itself.
        /// </summary>
        private void ReadSheet(string file)
        {
            using (var reader = new XmlTextReader(file) { WhitespaceHandling = WhitespaceHandling.None })
            {
                if (!_tab.Schematic.ReadXml(reader, _device))
                {
                    MessageBox.Show("Лист сохранён для другого устройства или повреждён", "Открыть", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            _tab.UpdateTitle();
            _status.Text = "Открыт " + file;
        }

        private void OpenSheet()
        {
            using (var dialog = new OpenFileDialog { Filter = "Лист схемы (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) ReadSheet(dialog.FileName);
            }
        }

        private void SaveSheet()
        {
            using (var dialog = new SaveFileDialog { Filter = "Лист схемы (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                using (var writer = new XmlTextWriter(dialog.FileName, Encoding.UTF8) { Formatting = Formatting.Indented })
                {
                    _tab.Schematic.WriteXml(writer, _device);
                }
                _status.Text = "Сохранён " + dialog.FileName;
            }
        }

        /// <summary>
        /// Compiles the sheet with the compiler of the chosen device's family, as its logic form
        /// would: reset, one source per sheet, make the image.
        /// </summary>
        private void Compile()
        {
            string device = (string)_compileDevice.SelectedItem;
            double version;
            double.TryParse(_version.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out version);
            var sheet = _tab.Schematic;
            try
            {
                ushort[] image;
                int code, ram;
                string files = "; logic.asm и logic.bin записаны рядом с программой";
                switch (device)
                {
                    case "MR801":
                        var mr801 = new Mr801Compiler(device, version);
                        mr801.ResetCompiller();
                        mr801.AddSource("LogicProg", sheet);
                        image = mr801.Make();
                        if (image.Length != 0) mr801.SaveLogicInFile(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "logic.asm"));
                        code = mr801.BinarySize;
                        ram = mr801.GetRamRequired();
                        break;
                    case "MR731":
                        var mr731 = new MR731CD();
                        mr731.ResetCompiller();
                        mr731.AddSource("LogicProg", sheet);
                        image = mr731.Make(version);
                        code = mr731.binarysize;
                        ram = mr731.GetRamRequired();
                        files = string.Empty;
                        break;
                    case "MR600":
                    case "MR5":
                        var discrete = new Compiler(device);
                        discrete.ResetCompiller();
                        discrete.AddSource("LogicProg", sheet);
                        image = discrete.Make();
                        code = discrete.Binarysize;
                        ram = discrete.GetRamRequired();
                        files = "; logic.bin записан рядом с программой";
                        break;
                    default:
                        var mr771 = new NewLogicCompiler(device);
                        mr771.ResetCompiller();
                        mr771.AddSource("LogicProg", sheet);
                        image = mr771.Make(device, version);
                        code = mr771.Binarysize;
                        ram = mr771.GetRamRequired();
                        break;
                }
                _status.Text = image.Length == 0
                    ? "Программа не помещается в память устройства"
                    : $"{device}: образ {image.Length} слов, код {code} слов, ОЗУ {ram} слов, CRC 0x{image[image.Length - 1]:X4}{files}";
            }
            catch (Exception ex)
            {
                sheet.CloseInvalidListForm();
                MessageBox.Show(this, ex.Message, "Компиляция", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _status.Text = "Схема не скомпилирована";
            }
        }

        private class LibraryItem
        {
            public LibraryItem(BlockDesc desc)
            {
                Desc = desc;
            }

            public BlockDesc Desc { get; }

            public override string ToString()
            {
                return Desc.group + ": " + Desc.description;
            }
        }
    }

    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string device = "MR771";
            double version = 1.02;
            string file = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--device" && i + 1 < args.Length) device = args[++i];
                else if (args[i] == "--version" && i + 1 < args.Length) version = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
                else file = Path.GetFullPath(args[i]);
            }
            Application.EnableVisualStyles();
            Application.Run(new EditorForm(device, version, file));
        }
    }
}

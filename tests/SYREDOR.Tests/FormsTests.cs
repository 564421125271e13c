using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Forms.Export;
using SYREDOR.Forms.FileSharing;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using Xunit;

namespace SYREDOR.Tests
{
    public class FormsTests
    {
        #region helpers

        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>A base device as a plug-in would hand it to 008's forms (the file operators need INodeView).</summary>
        private class FormsDevice : Device, INodeView
        {
            public FormsDevice(Modbus mb) : base(mb) { }
            public Type ClassType => typeof(FormsDevice);
            public bool ForceShow => false;
            public Image NodeImage => null;
            public string NodeName => "MR";
            public INodeView[] ChildNodes => new INodeView[0];
            public bool Deletable => true;
        }

        /// <summary>Connects the way 005 DeviceManager does: TcpConnectionForm, then Modbus.SetNetworkConnection.</summary>
        private static FormsDevice Connect(int port)
        {
            var frm = new TcpConnectionForm();
            frm.SocketConnection("127.0.0.1", port, 200, false);
            while (!frm.Complite)
                Application.DoEvents();
            var mb = new Modbus();
            mb.SetNetworkConnection(frm.Socket, ModbusType.ModbusTcp);
            return new FormsDevice(mb) { DeviceNumber = 1 };
        }

        private static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, Private) == null)
                type = type.BaseType;
            return (T)type.GetField(name, Private).GetValue(owner);
        }

        /// <summary>Clicks a button of the form the way a user does (also when it is hidden until unlocked).</summary>
        private static void Click(Form form, string button) =>
            typeof(Button).GetMethod("OnClick", Private).Invoke(Field<Button>(form, button), new object[] { EventArgs.Empty });

        private static void Pump(Func<bool> until, int ms = 20000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(until(), "timed out");
        }

        /// <summary>
        /// Answers the modal dialogs the forms open, from a timer on the test thread: message boxes (first button:
        /// OK/Yes, text kept in Messages), the password form, the export dialogs (as set) and the save dialog.
        /// </summary>
        private sealed class Dialogs : IDisposable
        {
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
            private readonly HashSet<Form> _answered = new HashSet<Form>();
            public readonly List<string> Messages = new List<string>();
            public string Password = "АААА";
            public FileDialog File = SYREDOR.Forms.Export.HtmlExport._saveDialog;
            public string SaveAs;
            public Action<Form> Export = f => { };
            public Action<PrintPreviewDialog> Preview;

            public Dialogs()
            {
                _timer.Tick += (s, e) =>
                {
                    _answered.RemoveWhere(f => !f.Visible);
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !_answered.Contains(f)).ToList())
                        try { Answer(f); } catch (Exception ex) { Console.WriteLine("dialog not answered: " + ex); }
                };
                _timer.Start();
            }

            private void Answer(Form f)
            {
                switch (f.GetType().Name)
                {
                    case "MessageBoxForm" when f.GetType().DeclaringType == typeof(MessageBox):
                        Messages.Add(Field<string>(f, "msgbox_text"));
                        Field<Button[]>(f, "buttons")[0].PerformClick();
                        break;
                    case "PasswordForm":
                        f.Controls.OfType<TextBox>().Single().Text = Password;
                        ((Button)f.AcceptButton).PerformClick();
                        break;
                    case "ExportSelectForm":
                    case "ExportGroupForm":
                        Export(f);
                        ((Button)f.AcceptButton).PerformClick();
                        break;
                    case "PrintPreviewDialog":
                        Preview?.Invoke((PrintPreviewDialog)f);
                        f.Close();
                        break;
                    case "DialogForm":
                        Field<ComboBox>(File, "fileNameComboBox").Text = SaveAs;
                        Field<Button>(File, "openSaveButton").PerformClick();
                        break;
                    default:
                        return;
                }
                _answered.Add(f);
            }

            public void Dispose() => _timer.Dispose();
        }

        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "forms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        #endregion

        #region HtmlExport

        public class Cfg
        {
            public string Name { get; set; }
            public double Ustavka { get; set; }
        }

        private static string Xslt(string body) =>
            @"<xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform""><xsl:template match=""/"">" + body +
            "</xsl:template></xsl:stylesheet>";

        private static string Read1251(string file) => File.ReadAllText(file, Encoding.GetEncoding(1251));

        [Fact]
        public void ExportSavesTheGroupChosenInTheDialogsAsHtmlAndTheConfigurationAsXml()
        {
            string dir = NewFolder();
            var cfg = new Cfg { Name = "МР5", Ustavka = 1.5 };
            string[] groups = Enumerable.Range(1, 6).Select(i => Xslt("<p>" + i + "-<xsl:value-of select=\"Cfg/Name\"/></p>")).ToArray();
            using (var dialogs = new Dialogs())
            {
                dialogs.Export = f => ((ExportSelectForm)f).Group = ExportGroup.MAIN_RESERVE;
                dialogs.SaveAs = Path.Combine(dir, "main.html");
                string status = HtmlExport.Export(Xslt("main"), Xslt("<p><xsl:value-of select=\"Cfg/Name\"/>:<xsl:value-of select=\"Cfg/Ustavka\"/></p>"),
                    cfg, "МР5", "1.0");
                Assert.Equal("Файл " + dialogs.SaveAs + " успешно сохранён", status);
                Assert.Contains("<p>МР5:1.5</p>", Read1251(dialogs.SaveAs));

                dialogs.Export = f => ((ExportGroupForm)f).SelectedGroup = ExportStruct.GROUP3;
                dialogs.SaveAs = Path.Combine(dir, "group.html");
                HtmlExport.ExportGroupMain(groups[0], groups[1], groups[2], groups[3], groups[4], groups[5], cfg, "МР5", "1.0");
                Assert.Contains("<p>3-МР5</p>", Read1251(dialogs.SaveAs));

                dialogs.Export = f => { };
                dialogs.SaveAs = Path.Combine(dir, "cfg.xml");
                HtmlExport.Export(groups[0], groups[1], cfg, "МР5", "1.0");
                using (var reader = File.OpenRead(dialogs.SaveAs))
                {
                    var back = (Cfg)new System.Xml.Serialization.XmlSerializer(typeof(Cfg)).Deserialize(reader);
                    Assert.Equal(("МР5", 1.5), (back.Name, back.Ustavka));
                }
            }
        }

        [Fact]
        public void ExportWritesAJournalAndATableAsHtml()
        {
            string dir = NewFolder();
            var table = new DataTable("Journal");
            table.Columns.Add("Номер");
            table.Columns.Add("Сообщение");
            table.Rows.Add("1", "Пуск");
            HtmlExport.ExportJournal(table, Path.Combine(dir, "journal.html"),
                Xslt("<p><xsl:value-of select=\"JOURNAL_TABLE/ЗАПИСЬ_ЖУРНАЛА/Номер\"/>-<xsl:value-of select=\"JOURNAL_TABLE/ЗАПИСЬ_ЖУРНАЛА/Сообщение\"/></p>" +
                     "<i><xsl:value-of select=\"JOURNAL_TABLE/deviceInfo/deviceType\"/></i>"), "1.0", "MR5", "1", "T12");
            Assert.Contains("<p>1-Пуск</p><i>MR5</i>", Read1251(Path.Combine(dir, "journal.html")));

            HtmlExport.Export(Path.Combine(dir, "table.html"), "Журнал", "<Root><Row><A>1</A><B_x0020_C>2</B_x0020_C></Row><Row><A>3</A><B_x0020_C>4</B_x0020_C></Row></Root>");
            string html = Read1251(Path.Combine(dir, "table.html"));
            Assert.Contains("<th>A</th>", html);
            Assert.Contains("<th>B C</th>", html);
            Assert.Contains("<td>3</td>", html);
        }

        #endregion

        #region Small forms

        [Fact]
        public void IndicatorsListPrintFormPreviewsTheTypedLabels()
        {
            using (var dialogs = new Dialogs())
            using (var form = new SYREDOR.Forms.IndicatorsListPrintForm("MR5"))
            {
                form.Show();
                var grid = Field<DataGridView>(form, "_indicatorsGridView");
                Assert.Equal(8, grid.Rows.Count);
                grid.Rows[0].Cells[1].Value = "Пуск МТЗ";
                grid.Rows[7].Cells[1].Value = "Авария";
                Bitmap page = null;
                dialogs.Preview = p =>
                {
                    Pump(() => Field<PreviewPageInfo[]>(p.PrintPreviewControl, "page_infos") != null, 5000);
                    page = (Bitmap)Field<PreviewPageInfo[]>(p.PrintPreviewControl, "page_infos")[0].Image;
                    page.Save("/tmp/f8/preview.png"); Console.WriteLine("DBG " + page.Size);
                };
                Click(form, "_printButton");
                Pump(() => page != null);
                Assert.Equal(new[] { "Пуск МТЗ", "", "", "", "", "", "", "Авария" }, Field<List<string>>(form, "indicators"));
            }
        }

        #endregion

        #region FileSharing

        [Fact]
        public void FileSharingListsUploadsDownloadsAndDeletesDeviceFiles()
        {
            string disk = NewFolder(), pc = NewFolder();
            Directory.CreateDirectory(Path.Combine(disk, "OSC"));
            var data = new byte[5000];
            new Random(5).NextBytes(data);
            File.WriteAllBytes(Path.Combine(pc, "cfg.bin"), data);
            using (var dev = StandIn.Start("device.map", disk))
            using (var dialogs = new Dialogs())
            using (var form = new FileSharing(Connect(dev.Port)))
            {
                form.Show();
                var tree = Field<TreeView>(form, "_filesInDeviceTreeView");
                Action<TreeNode> select = node => form.GetType().GetMethod("filesInDeviceTreeView_NodeMouseClick", Private)
                    .Invoke(form, new object[] { tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });

                Click(form, "_readFileNamesInDeviceBtn");
                Pump(() => tree.Enabled && tree.Nodes.Count == 1);
                Assert.StartsWith("[OSC];16;", tree.Nodes[0].Text);

                // upload into the selected folder; the form then offers to list the root again (answered yes)
                select(tree.Nodes[0]);
                Field<TextBox>(form, "_filePathTextBox").Text = Path.Combine(pc, "cfg.bin");
                Click(form, "_writeFileToDeviceBtn");
                Pump(() => dialogs.Messages.Count == 1 && tree.Nodes.Count == 1);
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(disk, "OSC", "cfg.bin")));

                // open the folder (double click) and download the file byte for byte
                form.GetType().GetMethod("_filesInDeviceTreeView_NodeMouseDoubleClick", Private)
                    .Invoke(form, new object[] { tree, new TreeNodeMouseClickEventArgs(tree.Nodes[0], MouseButtons.Left, 2, 0, 0) });
                Pump(() => tree.Enabled && tree.Nodes[0].Nodes.Count == 1);
                select(tree.Nodes[0].Nodes[0]);
                Field<TextBox>(form, "_catalogPathTextBox").Text = pc + "/down";
                Directory.CreateDirectory(pc + "/down");
                Click(form, "_readFileFromDeviceBtn");
                Pump(() => tree.Enabled && dialogs.Messages.Count == 2);
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(pc, "down", "cfg.bin")));

                // delete it (confirmed, password "АААА")
                select(tree.Nodes[0].Nodes[0]);
                Click(form, "_deleteFileBtn");
                Pump(() => tree.Enabled && dialogs.Messages.Count == 4);
                Assert.Equal("Удаление файла прошло успешно.", dialogs.Messages[3]);
                Assert.False(File.Exists(Path.Combine(disk, "OSC", "cfg.bin")));
            }
        }

        [Fact]
        public void FileSharingCreatesFolderShowsDiskInfoChangesPasswordAndRefusesAWrongOne()
        {
            string disk = NewFolder();
            using (var dev = StandIn.Start("device.map", disk))
            using (var dialogs = new Dialogs())
            using (var form = new FileSharing(Connect(dev.Port)))
            {
                form.Show();
                var tree = Field<TreeView>(form, "_filesInDeviceTreeView");

                Field<TextBox>(form, "_catalogNameTextBox").Text = "NEW";
                Click(form, "_createCatalogBtn");
                Pump(() => dialogs.Messages.Count == 1);
                Assert.Equal("Команда успешно выполнена!", dialogs.Messages[0]);
                Assert.True(Directory.Exists(Path.Combine(disk, "NEW")));
                File.WriteAllText(Path.Combine(disk, "NEW", "x.dat"), "x");

                Click(form, "_diskInfoBtn");
                Pump(() => tree.Enabled && tree.Nodes.Count == 1);
                Assert.Equal("16777216;16776192", tree.Nodes[0].Text);

                Field<MaskedTextBox>(form, "_password1MaskedTextBox").Text = "АААА ББББ";
                Click(form, "_changePasswordBtn1");
                Pump(() => tree.Enabled && dialogs.Messages.Count == 2);
                Assert.Equal("Команда успешно выполнена!", dialogs.Messages[1]);

                // deleting the folder (with its file) with the old password is refused, with the new one done
                Click(form, "_readFileNamesInDeviceBtn");
                Pump(() => tree.Enabled && tree.Nodes.Count == 1);
                form.GetType().GetMethod("filesInDeviceTreeView_NodeMouseClick", Private)
                    .Invoke(form, new object[] { tree, new TreeNodeMouseClickEventArgs(tree.Nodes[0], MouseButtons.Left, 1, 0, 0) });
                Click(form, "_deleteFileBtn");
                Pump(() => tree.Enabled && dialogs.Messages.Count == 4);
                Assert.Equal("Удаление файла завершилось с ошибкой. Доступ запрещён", dialogs.Messages[3]);
                Assert.True(File.Exists(Path.Combine(disk, "NEW", "x.dat")));

                dialogs.Password = "ББББ";
                Click(form, "_deleteFileBtn");
                Pump(() => tree.Enabled && dialogs.Messages.Count == 6);
                Assert.Equal("Удаление успешно завершено!", dialogs.Messages[5]);
                Assert.False(Directory.Exists(Path.Combine(disk, "NEW")));
            }
        }

        [Fact]
        public void FileSharingOldWritesAFileToTheMemoryBlocksAndReadsItBack()
        {
            string pc = NewFolder();
            File.WriteAllBytes(Path.Combine(pc, "set.cfg"), new byte[] { (byte)'A', (byte)'B', 0, (byte)'C', 0xC0 });
            using (var dev = StandIn.Start("device.map"))
            using (var dialogs = new Dialogs())
            using (var form = new FileSharingOld(Connect(dev.Port)))
            {
                Field<Device>(form, "_device").IsConnect = true;
                form.Show();
                dialogs.File = Field<OpenFileDialog>(form, "_openFileDialog");
                dialogs.SaveAs = Path.Combine(pc, "set.cfg");
                Click(form, "_choiseFileButton");
                Click(form, "_writeFileButton");
                Pump(() => dialogs.Messages.Count == 1);
                Assert.Equal("Файл успешно записан!", dialogs.Messages[0]);

                dialogs.File = Field<SaveFileDialog>(form, "_saveFileDialog");
                dialogs.SaveAs = Path.Combine(pc, "back.cfg");
                Click(form, "_readFileButton");
                Pump(() => dialogs.Messages.Count == 2);
                Assert.Equal("set.cfg", Field<MemoryEntity<DescriptionFileStorageStruct>>(form, "_descriptionFileStorage").Value.NameFile);
                Assert.Equal(File.ReadAllBytes(Path.Combine(pc, "set.cfg")), File.ReadAllBytes(Path.Combine(pc, "back.cfg")));
            }
        }

        #endregion
    }
}

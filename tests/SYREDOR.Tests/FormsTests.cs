using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.IO;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.Export;
using SYREDOR.Forms;
using SYREDOR.Forms.FileSharing;
using SYREDOR.Forms.MeasuringClasses;
using SYREDOR.Forms.TreeViews;
using SYREDOR.Forms.ValidatingClasses;
using SYREDOR.Forms.ValidatingClasses.New;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;
using SYREDOR.Forms.ValidatingClasses.New.ControlInfos;
using SYREDOR.Forms.ValidatingClasses.New.GroupOfSetpoints;
using SYREDOR.Forms.ValidatingClasses.New.Validators;
using SYREDOR.Forms.ValidatingClasses.Rules;
using SYREDOR.Forms.ValidatingClasses.Rules.Double;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using Xunit;

namespace SYREDOR.Tests
{
    public class FormsTests
    {
        #region helpers

        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>A base device as a plug-in would hand it to the forms library's forms (the file operators need INodeView).</summary>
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

        /// <summary>Connects the way the program's DeviceManager does: TcpConnectionForm, then Modbus.SetNetworkConnection.</summary>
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

        internal static T Field<T>(object owner, string name)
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
        internal sealed class Dialogs : IDisposable
        {
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
            private readonly HashSet<Form> _answered = new HashSet<Form>();
            public readonly List<string> Messages = new List<string>();
            public string Password = "АААА";
            public FileDialog File = SYREDOR.Forms.Export.HtmlExport._saveDialog;
            public string SaveAs;
            public Action<Form> Export = f => { };

            public Dialogs()
            {
                // Mono's file dialogs start on the desktop folder and stop with a message when it is missing
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                _timer.Tick += (s, e) =>
                {
                    // Modal, and not Visible, ends with ShowDialog: Mono may show a dialog closed before as visible still,
                    // and a file dialog is the same form each time it is shown
                    _answered.RemoveWhere(f => !f.Visible || !f.Modal);
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !_answered.Contains(f)).ToList())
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
                        f.Close();
                        return; // again on the next tick while it stays open (a Close before its modal loop runs is lost)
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
            // a table that cannot be written is reported, not taken for saved
            Assert.ThrowsAny<Exception>(() => HtmlExport.Export(Path.Combine(dir, "missing", "table.html"), "Журнал", "<Root><Row><A>1</A></Row></Root>"));
        }

        [Fact]
        public void ExportTableDecodesAColumnNameWithAnEscapedSpaceAndAnUnderscore()
        {
            string file = Path.Combine(NewFolder(), "table.html");
            HtmlExport.Export(file, "Журнал", "<Root><Row><Дата_x0020_и_время>1</Дата_x0020_и_время></Row></Root>");
            Assert.Contains("<th>Дата и_время</th>", Read1251(file));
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
                // an unreadable font size is refused before any preview (Mono's preview reports a missing printer later)
                var fontSize = Field<ComboBox>(form, "_fontSizeComboBox");
                fontSize.Text = "крупный";
                Click(form, "_printButton");
                Assert.Equal("Неверный размер шрифта", Assert.Single(dialogs.Messages));
                fontSize.Text = "14";
                Click(form, "_printButton");
                Assert.Equal(new[] { "Пуск МТЗ", "", "", "", "", "", "", "Авария" }, Field<List<string>>(form, "indicators"));

                // the page the preview shows (Mono's preview itself needs an installed printer): MR5 rows at y = 715 + 49 j
                using (var page = new Bitmap(850, 1100))
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    var bounds = new Rectangle(0, 0, 850, 1100);
                    form.GetType().GetMethod("PrintPageHandler", Private).Invoke(form, new object[] { null, new PrintPageEventArgs(g, bounds, bounds, null) });
                    Func<int, bool> inked = row => Enumerable.Range(0, 300).Any(x => Enumerable.Range(715 + 49 * row, 40).Any(y => page.GetPixel(x, y).R < 128));
                    Assert.Equal(new[] { true, false, false, false, false, false, false, true }, Enumerable.Range(0, 8).Select(inked).ToArray());
                }
            }
        }

        [Fact]
        public void RenameFormAcceptsAGoodNameAndRefusesAnEmptyOneAndAForbiddenCharacter()
        {
            using (var dialogs = new Dialogs())
            using (var form = new SYREDOR.Forms.RenameForm("Схема 1"))
            {
                form.Show();
                var box = Field<TextBox>(form, "_newNameTextBox");
                foreach (string bad in new[] { "", "a/b", "Схема 2" })
                {
                    box.Text = bad;
                    Click(form, "_saveButton");
                    Pump(() => dialogs.Messages.Count > 0);
                    Assert.Equal(bad == "" ? "Новое имя пустое" : "Новое имя файла содержит недопустимые символы", dialogs.Messages.Single());
                    Assert.Equal(DialogResult.None, form.DialogResult);
                    dialogs.Messages.Clear();
                }
                box.Text = "Схема_2";
                Click(form, "_saveButton");
                Assert.Equal((DialogResult.OK, "Схема_2"), (form.DialogResult, form.NewName));
            }
        }

        [Fact]
        public void InfoFormShowsTheMessageForTheLink()
        {
            using (var form = new SYREDOR.Forms.InfoForm(SYREDOR.Forms.Message.Tcp))
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal("Функционал ограничен при подключении через TCP. Чтение списков подписей сигналов невозможны.",
                    Field<Label>(form, "_messageLabel").Text);
            }
        }

        #endregion

        #region Validation

        public class SubStruct : StructBase
        {
            [Layout(0)] private ushort _t;
            [BindingProperty(0)] public ushort T { get => _t; set => _t = value; }
        }

        public class GroupStruct : StructBase
        {
            public static readonly List<string> Modes = new List<string> { "Выведено", "Введено" };
            [Layout(0)] private ushort _u;
            [Layout(1)] private SubStruct _sub;
            [Layout(2)] private ushort _mode;
            [BindingProperty(0)] public double U { get => _u / 100.0; set => _u = (ushort)Math.Round(value * 100); }
            [BindingProperty(1)] public SubStruct Sub { get => _sub; set => _sub = value; }
            [BindingProperty(2)] public string Mode { get => Validator.Get(_mode, Modes); set => _mode = Validator.Set(value, Modes); }
            public ushort ModeWord { set => _mode = value; }
        }

        public class GroupsStruct : StructBase, ISetpointContainer<GroupStruct>
        {
            [Layout(0, Count = 2)] private GroupStruct[] _groups;
            public GroupStruct[] Setpoints { get => _groups; set => _groups = value; }
        }

        public class RowsStruct : StructBase
        {
            [Layout(0, Count = 3)] private ushort[] _values;
            [Layout(1)] private ushort _mode;
            [BindingProperty(0)] public double this[int i] { get => _values[i] / 100.0; set => _values[i] = (ushort)Math.Round(value * 100); }
            [BindingProperty(1)] public string Mode { get => Validator.Get(_mode, GroupStruct.Modes); set => _mode = Validator.Set(value, GroupStruct.Modes); }
        }

        public class ModesStruct : StructBase
        {
            [BindingProperty(0)] public string[] Modes { get; set; }
        }

        /// <summary>U (0..40) in one box, through a nested validator T (0..100) in another, Mode in a combo, on a shown form.</summary>
        private static NewStructValidator<GroupStruct> GroupValidator(Form form, out MaskedTextBox u, out MaskedTextBox t, out ComboBox mode)
        {
            var tip = new ToolTip();
            u = new MaskedTextBox();
            t = new MaskedTextBox { Top = 30 };
            mode = new ComboBox { Left = 150 };
            form.Controls.AddRange(new Control[] { u, t, mode });
            form.Show();
            return new NewStructValidator<GroupStruct>(tip, new ControlInfoText(u, RulesContainer.Ustavka40),
                new ControlInfoValidator(new NewStructValidator<SubStruct>(tip, new ControlInfoText(t, RulesContainer.UshortTo100))),
                new ControlInfoCombo(mode, GroupStruct.Modes));
        }

        [Fact]
        public void NewStructValidatorAcceptsValuesInRangeAndMarksOneOutOfRange()
        {
            using (var form = new Form())
            {
                var validator = GroupValidator(form, out MaskedTextBox u, out MaskedTextBox t, out ComboBox mode);
                validator.Set(new GroupStruct { U = 12.5, Sub = new SubStruct { T = 7 }, Mode = "Введено" });
                Assert.Equal((12.5.ToString(), "7", "Введено"), (u.Text, t.Text, mode.Text));
                Assert.True(validator.Check(out _, true));

                // text typed into the combo that is not one of its items is put back when it loses focus
                typeof(Control).GetMethod("OnGotFocus", Private).Invoke(mode, new object[] { EventArgs.Empty });
                mode.Text = "Авто";
                typeof(Control).GetMethod("OnLostFocus", Private).Invoke(mode, new object[] { EventArgs.Empty });
                Assert.Equal("Введено", mode.Text);

                // a stored word outside the list is shown as "XXXXX" and fails the check
                validator.Set(new GroupStruct { U = 12.5, ModeWord = 5 });
                Assert.Equal("XXXXX", mode.Text);
                Assert.False(validator.Check(out _, true));
                mode.SelectedItem = "Выведено";

                u.Text = 40.5.ToString();
                Assert.False(validator.Check(out _, true));
                Assert.Equal(Color.Red, u.BackColor);

                u.Text = "40";
                t.Text = "100";
                Assert.True(validator.Check(out _, true));
                GroupStruct result = validator.Get();
                Assert.Equal((40.0, (ushort)100, "Выведено"), (result.U, result.Sub.T, result.Mode));
            }
        }

        [Fact]
        public void NewStructValidatorReadsANumericUpDownIntoAUshortProperty()
        {
            var box = new NumericUpDown();
            var validator = new NewStructValidator<SubStruct>(new ToolTip(), new ControlInfoUpDownText(box, RulesContainer.UshortTo100));
            validator.Set(new SubStruct { T = 7 });
            box.Value = 42;
            Assert.Equal(42, validator.Get().T);
        }

        [Fact]
        public void NewDgwValidatiorShowsRowsMarksOneOutOfRangeAndReadsEditsBack()
        {
            using (var form = new Form())
            {
                var grid = new DataGridView { AllowUserToAddRows = false };
                grid.Columns.Add("name", "Ступень");
                grid.Columns.Add("value", "Уставка");
                grid.Columns.Add(new DataGridViewComboBoxColumn { Name = "mode" });
                form.Controls.Add(grid);
                form.Show();
                // Mono makes a grid's binding context on first use, by a combo cell, and ends the edit in progress then
                _ = grid.BindingContext;
                var validator = new NewDgwValidatior<RowsStruct>(grid, 3, new ToolTip(),
                    new ColumnInfoCombo(new List<string> { "I>", "I>>", "I>>>" }, ColumnsType.NAME), new ColumnInfoText(RulesContainer.Ustavka40),
                    new ColumnInfoCombo(GroupStruct.Modes));
                var rows = new RowsStruct();
                rows[0] = 1.5;
                rows[1] = 20;
                rows[2] = 50;
                validator.Set(rows);
                Assert.Equal(new object[] { "I>>>", 20.0, "XXXXX" }, new[] { grid[0, 2].Value, grid[1, 1].Value, grid[1, 2].Value });
                Assert.Equal(Color.Red, grid[1, 2].Style.BackColor);
                Assert.False(validator.Check(out _, true));

                grid.CurrentCell = grid[1, 2];
                grid.BeginEdit(true);
                Func<char, bool> blocked = key =>
                {
                    var press = new KeyPressEventArgs(key);
                    typeof(Control).GetMethod("OnKeyPress", Private).Invoke(grid.EditingControl, new object[] { press });
                    return press.Handled;
                };
                Assert.Equal((false, false, true), (blocked('3'), blocked(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]), blocked('x')));
                grid.EditingControl.Text = 35.5.ToString();
                grid.EndEdit();
                Assert.True(validator.Check(out _, true));
                RowsStruct result = validator.Get();
                Assert.Equal(new[] { 1.5, 20, 35.5 }, new[] { result[0], result[1], result[2] });

                // a combo cell opened after a text cell gets its typed-in editor
                grid.CurrentCell = grid[2, 0];
                grid.BeginEdit(true);
                Assert.Equal(ComboBoxStyle.DropDown, ((ComboBox)grid.EditingControl).DropDownStyle);
                grid.EndEdit();
                // clicks on a row header and on the combo column's header (Windows reports them as cell clicks, Mono does not)
                grid.CurrentCell = grid[1, 0];
                foreach (var header in new[] { new DataGridViewCellEventArgs(-1, 0), new DataGridViewCellEventArgs(2, -1) })
                    validator.GetType().GetMethod("_dgv_CellClick", Private).Invoke(validator, new object[] { grid, header });
                Assert.Null(grid.EditingControl);

                // a grid without a name column checks a record against its rules and leaves the shown rows as they are
                var plain = new DataGridView { AllowUserToAddRows = false };
                plain.Columns.Add("value", "Уставка");
                var plainValidator = new NewDgwValidatior<RowsStruct>(plain, 3, new ToolTip(), new ColumnInfoText(RulesContainer.Ustavka40));
                plainValidator.Set(result);
                Assert.True(plainValidator.CheckStruct(result, true, false));
                Assert.False(plainValidator.CheckStruct(rows, true, false));
                Assert.Equal(35.5.ToString(), plain[0, 2].Value);
            }
        }

        [Fact]
        public void NewStructValidatorChecksTheMultiComboValuesOfTheRecordItIsGiven()
        {
            var validator = new NewStructValidator<ModesStruct>(new ToolTip(), new ControlInfoMultiCombo(new[] { new ComboBox(), new ComboBox() }, GroupStruct.Modes));
            validator.Set(new ModesStruct { Modes = new[] { "Введено", "Выведено" } });
            Assert.False(validator.CheckStruct(new ModesStruct { Modes = new[] { "Введено", "XXXXX" } }, true, false));
        }

        [Fact]
        public void NewDgwValidatiorReadsAnEditBackIntoAPropertyWithoutIndex()
        {
            var grid = new DataGridView { AllowUserToAddRows = false };
            grid.Columns.Add("name", "Параметр");
            grid.Columns.Add("value", "Уставка");
            var validator = new NewDgwValidatior<SubStruct>(grid, 1, new ToolTip(),
                new ColumnInfoCombo(new List<string> { "T" }, ColumnsType.NAME), new ColumnInfoText(RulesContainer.UshortTo1000));
            validator.Set(new SubStruct { T = 321 });
            Assert.Equal("321", grid[1, 0].Value.ToString());
            grid[1, 0].Value = "654";
            Assert.Equal(654, validator.Get().T);
        }

        [Fact]
        public void ColumnInfoDictionaryComboDependentGivesItsItemsThroughIColumnInfo()
        {
            IColumnInfo info = new ColumnInfoDictionaryComboDependent(master => new Dictionary<ushort, string> { { 1, master + "1" }, { 5, master + "5" } }, 0)
                { SelectedMasterString = "Д" };
            Assert.Equal(new[] { "Д1", "Д5" }, info.Items);
        }

        [Fact]
        public void XmlColorReadsBackTheColourItWrites()
        {
            foreach (Color color in new[] { Color.Red, Color.Green, Color.FromArgb(10, 20, 30) })
                Assert.Equal(color, new XmlColor { Web = new XmlColor(color).Web }.ToColor());
        }

        [Fact]
        public void DoubleToComaRuleGivesTheRangeBeforeAnyParse()
        {
            Assert.Equal(string.Format("Диапазон {0:F2} .. {1:F2}", 0.0, 5.0), new DoubleToComaRule(0, 5, 2).ErrorMessage);
        }

        [Fact]
        public void SetpointsValidatorChecksEveryGroupAndShowsTheOneWithAnError()
        {
            using (var form = new Form())
            {
                var main = new RadioButton { Checked = true, Top = 60 };
                var reserve = new RadioButton { Top = 90 };
                form.Controls.Add(main);
                form.Controls.Add(reserve);
                var validator = new SetpointsValidator<GroupsStruct, GroupStruct>(new RadioButtonSelector(main, reserve),
                    GroupValidator(form, out MaskedTextBox u, out MaskedTextBox t, out _));
                var data = new GroupsStruct();
                data.Setpoints[0].U = 10;
                data.Setpoints[1].U = 20;
                data.Setpoints[1].Sub.T = 500;
                validator.Set(data);
                Assert.Equal("10", u.Text);

                // the reserve group (not shown) has T out of range: it is checked, selected and shown
                Assert.False(validator.Check(out string message, true));
                Assert.Equal("Обнаружены ошибки в резервной группе уставок.", message);
                Assert.True(reserve.Checked);
                Assert.Equal(("20", "500", Color.Red), (u.Text, t.Text, t.BackColor));

                // an edit in the shown group counts
                t.Text = "50";
                Assert.True(validator.Check(out _, true));
                u.Text = "41";
                Assert.False(validator.Check(out _, true));
                Assert.Equal(50, ((GroupsStruct)validator.Get()).Setpoints[1].Sub.T);
            }
        }

        #endregion

        #region Measuring, LEDs, signal names

        [Fact]
        public void AveragerCountCollectsTheRequestedNumberOfReadings()
        {
            using (var dev = StandIn.Start("device.map"))
            {
                FormsDevice device = Connect(dev.Port);
                var reading = new MemoryEntity<OneWordStruct>("Усреднение", device, 0x0300);
                var writer = new MemoryEntity<OneWordStruct>("Запись", device, 0x0300);
                writer.Value.Word = 1;
                writer.SaveStruct();
                var averager = new AveragerCount<OneWordStruct>(reading);
                int samples = 0;
                bool done = false;
                averager.IncIndex += () =>
                {
                    // the value changes after each reading, so each sample must keep its own value
                    writer.Value.Word = (ushort)(++samples + 1);
                    writer.SaveStruct();
                };
                averager.Tick += () => done = true;
                averager.Start(3);
                Pump(() => done);
                Assert.Equal(new ushort[] { 1, 2, 3 }, averager.ValueList.Select(v => v.Word).ToArray());
            }
        }

        [Fact]
        public void AveragerTimeTicksOncePerWindowAndClosesTheFormAfterRepeatedErrors()
        {
            using (var dialogs = new Dialogs())
            using (var form = new Form())
            {
                form.Show();
                var averager = new AveragerTime<double>(form, 50);
                var windows = new List<double[]>();
                averager.Tick += () => windows.Add(averager.ValueList.ToArray());
                averager.Add(1);
                averager.Add(2);
                Thread.Sleep(60);
                averager.Add(3);
                Assert.Equal(new[] { 1.0, 2, 3 }, windows.Single());

                averager.Tick += () => throw new InvalidOperationException("нет данных");
                for (int i = 0; i < 4; i++)
                {
                    Thread.Sleep(60);
                    averager.Add(i);
                    Pump(() => dialogs.Messages.Count == i + 1);
                }
                Assert.Equal("Ошибка усреднения измеренных величин\nнет данных", dialogs.Messages[2]);
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void ValuesConverterCommonConvertsRawWordsBothWays()
        {
            for (int i = 0; i <= 4000; i++)
                Assert.Equal(i / 100.0, ValuesConverterCommon.GetIn(ValuesConverterCommon.SetIn(i / 100.0)));
            Assert.Equal((40.0, (ushort)2458), (ValuesConverterCommon.GetIn(0xFFFF), ValuesConverterCommon.SetIn(1.5)));
            Assert.Equal(((ushort)0x8BB8, 300000, (ushort)299, 2990),
                (ValuesConverterCommon.SetWaitTime(300000), ValuesConverterCommon.GetWaitTime(0x8BB8), ValuesConverterCommon.SetWaitTime(2990), ValuesConverterCommon.GetWaitTime(299)));
            Assert.Equal(("250 А", "50 Гц"), (ValuesConverterCommon.Analog.GetI(0x1000, 4000), ValuesConverterCommon.Analog.GetF(12800)));
        }

        [Fact]
        public void ValuesConverterCommonPercentRoundTripsFrom0To100()
        {
            for (int i = 0; i <= 10000; i++)
                Assert.Equal(i / 100.0, ValuesConverterCommon.GetPersent(ValuesConverterCommon.SetPersent(i / 100.0)));
        }

        [Fact]
        public void LedManagerSetsLampStatesFromBits()
        {
            LedControl[] leds = { new LedControl(), new LedControl(), new LedControl() };
            LedManager.SetLeds(leds, new BitArray(new[] { true, false, true }));
            Assert.Equal(new[] { LedState.NoSignaled, LedState.Signaled, LedState.NoSignaled }, leds.Select(l => l.State).ToArray());
            LedManager.SetExtraLeds(leds, new[] { false, true, false }, new int[0]);
            Assert.Equal(new[] { LedState.Signaled, LedState.NoSignaled, LedState.Signaled }, leds.Select(l => l.State).ToArray());
            LedManager.SetExtraLeds(leds, new[] { true, true, true }, new[] { 2 });
            Assert.Equal(new[] { LedState.NoSignaled, LedState.Off, LedState.NoSignaled }, leds.Select(l => l.State).ToArray());
            LedManager.TurnOffLeds(leds);
            Assert.All(leds, l => Assert.Equal(LedState.Off, l.State));
        }

        [Fact]
        public void SignaturesSignalsConfigControlFillsAndAcceptsSignalNames()
        {
            using (new Dialogs())
            using (var form = new Form())
            {
                var control = new SignaturesSignalsConfigControl();
                form.Controls.Add(control);
                form.Show();
                var defaults = new List<string> { "НЕТ", "Д1", "резерв   ", "Д2" };
                control.DefaultList = defaults;
                control.SignalsList = defaults.ToList();
                bool accepted = false;
                control.AcceptedSignals += () => accepted = true;
                control.FillSignaturesSignalsDgv(defaults.ToList(), defaults.ToList(), true);
                var grid = Field<DataGridView>(control, "_signaturesSignalsDGV");
                Assert.Equal(("Д1", "Д2"), ((string)grid[1, 0].Value, (string)grid[1, 1].Value));

                grid[2, 1].Value = "Пуск";
                control.AcceptSignals();
                Assert.True(accepted);
                Assert.Equal(new[] { "НЕТ      ", "Д1       ", "резерв   ", "Пуск     " }, control.SignalsList);
                Assert.Equal(("Пуск", ""), ((string)grid[1, 1].Value, (string)grid[2, 1].Value));

                // a name typed in two rows marks both red; changing one of them clears both, and the names apply
                Action<int, string> type = (row, name) =>
                {
                    grid[2, row].Value = name;
                    control.GetType().GetMethod("_signaturesSignalsDGV_CellEndEdit", Private).Invoke(control, new object[] { grid, new DataGridViewCellEventArgs(2, row) });
                };
                var plain = new List<string> { "НЕТ", "Д1", "Д2" };
                control.DefaultList = plain;
                control.FillSignaturesSignalsDgv(plain.ToList(), plain.ToList(), true);
                type(0, "Стоп");
                type(1, "Стоп");
                Assert.Equal(Color.Red, grid[2, 0].Style.BackColor);
                type(1, "Пуск");
                accepted = false;
                control.AcceptSignals();
                Assert.True(accepted);
            }
        }

        [Fact]
        public void TreeLsClearsASignalWhoseNameHasASpace()
        {
            var tabs = new TabControl();
            tabs.TabPages.Add("ЛС1");
            var grid = new DataGridView { AllowUserToAddRows = false };
            grid.Columns.Add("signal", "Сигнал");
            grid.Columns.Add("value", "Значение");
            grid.Rows.Add("Вход 3", "Инв");
            var treeView = new TreeView();
            var tree = new TreeLs(tabs, new List<DataGridView> { grid }, treeView);
            tree.UpdateTree();
            using (new Dialogs())
                tree.DeleteNode(new TreeNodeMouseClickEventArgs(treeView.Nodes[0].Nodes[0], MouseButtons.Right, 1, 0, 0), 1);
            Assert.Equal("Нет", grid[1, 0].Value);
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
            // A Cyrillic name: the device keeps it in code page 1251, one byte a character.
            File.WriteAllBytes(Path.Combine(pc, "1аб.cfg"), new byte[] { (byte)'A', (byte)'B', 0, (byte)'C', 0xC0 });
            using (var dev = StandIn.Start("device.map"))
            using (var dialogs = new Dialogs())
            using (var form = new FileSharingOld(Connect(dev.Port)))
            {
                Field<Device>(form, "_device").IsConnect = true;
                form.Show();
                dialogs.File = Field<OpenFileDialog>(form, "_openFileDialog");
                dialogs.SaveAs = Path.Combine(pc, "1аб.cfg");
                Click(form, "_choiseFileButton");
                Click(form, "_writeFileButton");
                Pump(() => dialogs.Messages.Count == 1);
                Assert.Equal("Файл успешно записан!", dialogs.Messages[0]);

                dialogs.File = Field<SaveFileDialog>(form, "_saveFileDialog");
                dialogs.SaveAs = Path.Combine(pc, "back.cfg");
                Click(form, "_readFileButton");
                Pump(() => dialogs.Messages.Count == 2);
                Assert.Equal("1аб.cfg", Field<MemoryEntity<DescriptionFileStorageStruct>>(form, "_descriptionFileStorage").Value.NameFile);
                Assert.Equal(File.ReadAllBytes(Path.Combine(pc, "1аб.cfg")), File.ReadAllBytes(Path.Combine(pc, "back.cfg")));
            }
        }

        #endregion
    }
}

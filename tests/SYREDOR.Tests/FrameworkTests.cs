using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Forms;
using SYREDOR.Framework.BusinessLogic;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using Microsoft.CSharp;
using Xunit;
using ConnectionForm = SYREDOR.Forms.DeviceConnectionForm.DeviceConnectionForm;
using MainWindow = SYREDOR.Framework.Framework;

namespace SYREDOR.Tests
{
    /// <summary>The program (main window, project tree, projects, settings) and its plug-in scan.
    /// Each test runs in a plug-in folder of its own: Device.dll and, in Devices/, a test-only plug-in compiled here.</summary>
    public class FrameworkTests : IDisposable
    {
        /// <summary>Test-only device type (its name is one MenuManager.GetDeviceType knows), with one form.</summary>
        private const string PluginSource = @"
using System; using System.Collections.Generic; using System.Drawing; using System.Windows.Forms;
using SYREDOR.Devices; using SYREDOR.Interfaces; using SYREDOR.MBServer;
namespace FrameworkTestPlugin
{
    public class MR500TestDevice : Device, IDeviceView, IDeviceVersion
    {
        public MR500TestDevice() { HaveVersion = true; }
        public MR500TestDevice(Modbus mb) : this() { MB = mb; }
        public Type ClassType { get { return typeof(MR500TestDevice); } }
        public bool ForceShow { get { return false; } }
        public Image NodeImage { get { return new Bitmap(16, 16); } }
        public string NodeName { get { return ""MR500""; } }
        public INodeView[] ChildNodes { get { return new INodeView[0]; } }
        public bool Deletable { get { return true; } }
        public Type[] Forms { get { return new[] { typeof(TestDeviceForm) }; } }
        public List<string> Versions { get { return new List<string> { ""1.0"", ""2.0"" }; } }
    }

    public class TestDeviceForm : Form, IFormView
    {
        public TestDeviceForm() { }
        public TestDeviceForm(MR500TestDevice device) { }
        public Type ClassType { get { return typeof(TestDeviceForm); } }
        public bool ForceShow { get { return false; } }
        public Image NodeImage { get { return new Bitmap(16, 16); } }
        public string NodeName { get { return ""Тестовая форма""; } }
        public INodeView[] ChildNodes { get { return new INodeView[0]; } }
        public bool Deletable { get { return false; } }
        public Type FormDevice { get { return typeof(MR500TestDevice); } }
        public bool Multishow { get { return false; } }
    }
}";

        private static readonly Lazy<byte[]> Plugin = new Lazy<byte[]>(() =>
        {
            string path = Path.Combine(Path.GetTempPath(), "syredor-fw-" + Guid.NewGuid().ToString("N") + ".dll");
            var parameters = new CompilerParameters(new[]
            {
                "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", "System.Xml.dll",
                typeof(Device).Assembly.Location, typeof(INodeView).Assembly.Location, typeof(Unicon.Common.Logging.Logger).Assembly.Location
            }, path);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, PluginSource);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            byte[] plugin = File.ReadAllBytes(path);
            File.Delete(path);
            return plugin;
        });

        private static readonly string SettingsPath = Application.StartupPath + @"\UniconSettings.ini";
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        private readonly byte[] _oldSettings = File.Exists(SettingsPath) ? File.ReadAllBytes(SettingsPath) : null;
        private readonly List<MainWindow> _windows = new List<MainWindow>();

        public FrameworkTests()
        {
            Environment.CurrentDirectory = PluginFolder();
            DllLoader.LoadDllData();
        }

        public void Dispose()
        {
            foreach (MainWindow w in _windows.Where(w => !w.IsDisposed))
            {
                TreeManager.IsTreeChanged = false;
                w.Close();
                w.Dispose();
            }
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _oldDirectory;
            Directory.Delete(folder, true);
            if (_oldSettings == null) File.Delete(SettingsPath);
            else File.WriteAllBytes(SettingsPath, _oldSettings);
        }

        private static string PluginFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "syredor-fw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Devices"));
            File.Copy(typeof(Device).Assembly.Location, Path.Combine(dir, "Device.dll"));
            File.WriteAllBytes(Path.Combine(dir, "Devices", "FrameworkTestPlugin.dll"), Plugin.Value);
            return dir;
        }

        private MainWindow Start(string project = null)
        {
            var w = new MainWindow(project);
            _windows.Add(w);
            w.Show();
            for (int i = 0; i < 5; i++) Application.DoEvents();
            return w;
        }

        /// <summary>Acts on the first visible form that matches, once a modal loop shows it.</summary>
        private static Timer OnDialog(Func<Form, bool> match, Action<Form> act)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null) return;
                timer.Dispose();
                act(form);
            };
            timer.Start();
            return timer;
        }

        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

        private static ToolStripMenuItem MenuItem(MainWindow w, string menu, string item) =>
            (ToolStripMenuItem)((ToolStripMenuItem)w.MainMenuStrip.Items[menu]).DropDownItems[item];

        private static List<TreeNode> DeviceNodes() => TreeManager.Tree.Nodes[0].Nodes.Cast<TreeNode>().ToList();

        /// <summary>Устройства → Добавить устройство → MR500, without a connection, then name and version.</summary>
        private static TreeNode AddOfflineDevice(MainWindow w, byte number, string version)
        {
            OnDialog(f => f is ConnectionForm, f =>
            {
                Find<CheckBox>(f, "_connectCheckBox").Checked = false;
                Find<ComboBox>(f, "_deviceNumberComboBox").Text = number.ToString();
                Find<Button>(f, "_okButton").PerformClick();
            });
            OnDialog(f => f is ChoiseDeviceNameAndType, f =>
            {
                Find<ComboBox>(f, "_versionComboBox").Text = version;
                Find<Button>(f, "_okButton").PerformClick();
            });
            MenuItem(w, "_devicesItem", "_addDeviceItem").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "MR500").PerformClick();
            return DeviceNodes().Last();
        }

        private static void DoubleClick(TreeNode node) =>
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(TreeManager.Tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });

        [Fact]
        public void PluginScanWritesCacheAndNextStartReadsNamesAndImagesFromIt()
        {
            Type type = DllLoader.DeviceTypes.Single(t => t.Name == "MR500TestDevice");
            Assert.Equal("MR500", DllLoader.DeviceNameHash[type]);
            Assert.Equal(new[] { "TestDeviceForm" }, DllLoader.GetFormTypes(type).Select(t => t.Name));
            File.WriteAllText("cache.xml", File.ReadAllText("cache.xml").Replace("<Name>MR500</Name>", "<Name>MR500 из кэша</Name>"));

            DllLoader.LoadDllData();

            type = DllLoader.DeviceTypes.Single(t => t.Name == "MR500TestDevice");
            Assert.Equal("MR500 из кэша", DllLoader.DeviceNameHash[type]);
            Assert.Equal(16, DllLoader.DeviceImageHash[type].Width);
            Assert.Equal("Тестовая форма", DllLoader.FormNameHash[DllLoader.GetFormTypes(type).Single()]);
        }

        [Fact]
        public void StartShowsProjectTreeMenusAndLoadedDeviceTypes()
        {
            MainWindow w = Start();

            Assert.Same(w, MainWindow.MainWindow);
            Assert.Same(w, FormManager.ParentForm);
            Assert.True(w.IsMdiContainer);
            Assert.Equal("Новый проект", Assert.Single<TreeNode>(TreeManager.Tree.Nodes.Cast<TreeNode>()).Text);
            Assert.Equal(new[] { "Файл", "Устройства", "Окно", "Настройки" }, w.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Contains("MR500", MenuItem(w, "_devicesItem", "_addDeviceItem").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
        }

        [Fact]
        public void AddingADeviceWithoutConnectionShowsItsNodeAndFormNodes()
        {
            MainWindow w = Start();

            TreeNode node = AddOfflineDevice(w, 3, "2.0");

            Assert.Equal("№3 MR500 (оффлайн-режим ver.2.0)", node.Text);
            Assert.Equal("MR500TestDevice", node.Tag.GetType().Name);
            Assert.Equal("Тестовая форма", Assert.Single<TreeNode>(node.Nodes.Cast<TreeNode>()).Text);
        }

        [Fact]
        public void DeviceMenuChangesCaptionTogglesLoggingAndDeletesTheDevice()
        {
            MainWindow w = Start();
            TreeNode node = AddOfflineDevice(w, 2, "1.0");
            var device = (Device)node.Tag;
            // what a right click on the device node builds
            Func<string, ToolStripItem> item = text =>
            {
                TreeManager.Tree.SelectedNode = node;
                ContextMenuStrip menu = MenuManager.AddDeleteItem(MenuManager.CreateDeviceNodeMenu(
                    new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0)));
                return menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
            };

            TreeManager.IsTreeChanged = false;
            OnDialog(f => f is ChangeDeviceCaptionForm, f =>
            {
                Find<TextBox>(f, "_captionTextBox").Text = "Фидер 1";
                Find<Button>(f, "_okButton").PerformClick();
            });
            item("Сменить подпись устройства").PerformClick();
            Assert.Equal("№2 MR500 [Фидер 1] (оффлайн-режим ver.1.0)", node.Text);
            // the new caption is a change: Новый проект asks to save it (Отмена keeps the project)
            bool asked = false;
            OnDialog(f => f.GetType().Name == "MessageBoxForm", f => { asked = true; f.DialogResult = DialogResult.Cancel; });
            MenuItem(w, "_fileItem", "_newProjectItem").PerformClick();
            Assert.True(asked);
            Assert.Same(node, DeviceNodes().Single());

            item("Включить логгирование").PerformClick();
            Assert.True(device.MB.Logging);
            item("Отключить логгирование").PerformClick();
            Assert.False(device.MB.Logging);

            OnDialog(f => f.GetType().Name == "MessageBoxForm", f => f.DialogResult = DialogResult.OK);
            item("Удалить").PerformClick();
            Assert.Empty(DeviceNodes());
            Assert.DoesNotContain(device, TreeManager.Device);
        }

        [Fact]
        public void TreeDoubleClickOpensTheFormAndWindowMenuMinimizesShowsAndClosesAll()
        {
            MainWindow w = Start();
            TreeNode formNode = AddOfflineDevice(w, 4, "1.0").Nodes[0];

            DoubleClick(formNode);
            Form form = Assert.Single(FormManager.MdiChildren);
            Assert.Equal("TestDeviceForm", form.GetType().Name);
            Assert.Equal("Тестовая форма - №4 MR500", form.Text);
            DoubleClick(AddOfflineDevice(w, 5, "1.0").Nodes[0]);
            Form second = FormManager.MdiChildren.Single(f => f != form);
            second.Size = new Size(400, 300);
            Size size = form.Size;

            MenuItem(w, "_windowItem", "_minimizeAllItem").PerformClick();
            Assert.Equal(FormWindowState.Minimized, form.WindowState);
            MenuItem(w, "_windowItem", "_showAllItem").PerformClick();
            Assert.Equal(FormWindowState.Normal, form.WindowState);
            Assert.Equal(new[] { size, new Size(400, 300) }, new[] { form.Size, second.Size });
            MenuItem(w, "_windowItem", "_closeAllItem").PerformClick();
            Application.DoEvents();
            Assert.Empty(FormManager.MdiChildren);
        }

        [Fact]
        public void SavedProjectComesBackAfterRestartWithDevicesCaptionsAndOpenForms()
        {
            MainWindow w = Start();
            TreeNode first = AddOfflineDevice(w, 5, "1.0");
            TreeNode second = AddOfflineDevice(w, 6, "2.0");
            ((Device)second.Tag).Caption = "Ввод";
            TreeManager.ReplaceText(second, (Device)second.Tag);
            DoubleClick(first.Nodes[0]);
            string[] texts = DeviceNodes().Select(n => n.Text).ToArray();
            string path = Path.Combine(Environment.CurrentDirectory, "Projects", "two.xml");
            // what File → Save project does with the chosen file
            Assert.True(ProjectLoader.SaveProject(path, TreeManager.Tree, NodeManager.Images.List));
            TreeManager.IsTreeChanged = false;
            w.Close();

            Start(path);

            Assert.Equal(texts, DeviceNodes().Select(n => n.Text));
            Assert.Equal(new[] { "", "Ввод" }, DeviceNodes().Select(n => ((Device)n.Tag).Caption));
            Form form = Assert.Single(FormManager.MdiChildren);
            Assert.Equal("TestDeviceForm", form.GetType().Name);
            Assert.Same(DeviceNodes()[0].Tag, form.Tag);
        }

        [Fact]
        public void ProjectLoadShowsOnlyItsOwnPortErrorsAndRefusesAProjectOlderThan23()
        {
            MainWindow w = Start();
            AddOfflineDevice(w, 8, "1.0");
            string good = Path.GetFullPath("good.xml"), bad = Path.GetFullPath("bad.xml");
            ProjectLoader.SaveProject(good, TreeManager.Tree, NodeManager.Images.List);
            File.WriteAllText(bad, File.ReadAllText(good).Replace("<Port>0</Port>", "<Port>-1</Port>"));
            int boxes = 0;
            Func<Timer> answer = () => OnDialog(f => f.GetType().Name == "MessageBoxForm", f => { boxes++; f.DialogResult = DialogResult.OK; });

            answer();
            ProjectLoader.LoadProject(bad, TreeManager.Tree, NodeManager.Images.List);
            Assert.Equal(1, boxes);
            using (answer())
            {
                ProjectLoader.LoadProject(good, TreeManager.Tree, NodeManager.Images.List);
            }
            Assert.Equal(1, boxes);

            // a project saved by a program older than 2.3 is refused at start; the new project in its place asks
            // for a file to be saved in (cancelled here) and leaves the refused one as it was
            string old = Path.GetFullPath("old.xml");
            File.WriteAllText(old, File.ReadAllText(good).Replace("Version=\"" + ProjectLoader.GetCurrentAssemblyVersion(), "Version=\"2.2.0.0"));
            string saved = File.ReadAllText(old);
            TreeManager.IsTreeChanged = false;
            w.Close();
            using (answer())
            {
                w = Start(old);
            }
            Assert.Equal(2, boxes);
            Assert.Equal("Новый проект", Assert.Single(TreeManager.Tree.Nodes.Cast<TreeNode>()).Text);
            using (OnDialog(f => f.GetType().Name == "DialogForm", f => FormsTests.Field<Button>(FormsTests.Field<FileDialog>(f, "owner"), "cancelButton").PerformClick()))
            {
                MenuItem(w, "_fileItem", "_saveProjectItem").PerformClick();
            }
            Assert.Equal(saved, File.ReadAllText(old));
        }

        [Fact]
        public void SettingsAreSavedOnExitAndReadOnNextStart()
        {
            MainWindow w = Start();
            bool showOk = !w.ShowOk, signatures = !w.IsEnableSignatures;
            var settings = (ToolStripMenuItem)w.MainMenuStrip.Items["_settingsItem"];
            settings.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Показывать успешные обмены").PerformClick();
            settings.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Запись подписей сигналов").PerformClick();
            w.Close();

            w = Start();

            Assert.Equal(showOk, w.ShowOk);
            Assert.Equal(signatures, w.IsEnableSignatures);
            Assert.Equal(signatures, Device.IsEnableSignatures);
        }
    }
}

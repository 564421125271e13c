using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Forms;
using SYREDOR.Framework.BusinessLogic;
using SYREDOR.MBServer;
using Xunit;
using ConnectionForm = SYREDOR.Forms.DeviceConnectionForm.DeviceConnectionForm;
using MainWindow = SYREDOR.Framework.Framework;
using Timer = System.Windows.Forms.Timer;

namespace SYREDOR.Tests
{
    /// <summary>
    /// The program talks to the device stand-in. As in FrameworkTests, each test runs from the program's start in a
    /// plug-in folder of its own, here with the МПЗ-02pro (SYREDOR.MR301) and МПЗ-03 (SYREDOR.MR5) plug-ins. МПЗ-03
    /// against device.map reads the identification of an MR762, the device type for which the menu offers the device information.
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        private const string Connected = "Подключенное устройство";
        private static readonly string SettingsPath = Application.StartupPath + @"\UniconSettings.ini";
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        private readonly byte[] _oldSettings = File.Exists(SettingsPath) ? File.ReadAllBytes(SettingsPath) : null;
        private MainWindow _window;
        private readonly ConcurrentQueue<string> _messages = new ConcurrentQueue<string>();
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private Thread _windowThread;
        private int _boxesOffTheWindowThread;

        public ConnectionTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), "syredor-conn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Devices"));
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "Device.dll"), Path.Combine(dir, "Device.dll"));
            foreach (string plugin in new[] { "SYREDORMR301.dll", "SYREDORMR5.dll" })
                File.Copy(Path.Combine(bin, plugin), Path.Combine(dir, "Devices", plugin));
            Environment.CurrentDirectory = dir;
            DllLoader.LoadDllData();
            new Thread(CloseMessageBoxes) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            CloseWindow();
            _stop.Set();
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _oldDirectory;
            Directory.Delete(folder, true);
            if (_oldSettings == null) File.Delete(SettingsPath);
            else File.WriteAllBytes(SettingsPath, _oldSettings);
        }

        /// <summary>Closes each message box as a user would, also those shown on the exchange thread, keeps its text and
        /// counts those not shown on the window's thread.</summary>
        private void CloseMessageBoxes()
        {
            FieldInfo text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            var closed = new System.Collections.Generic.HashSet<Form>();
            while (!_stop.WaitOne(100))
            {
                try
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => text.DeclaringType.IsInstanceOfType(f) && f.IsHandleCreated).ToArray())
                    {
                        if (!closed.Add(box)) continue;
                        _messages.Enqueue((string)text.GetValue(box));
                        box.BeginInvoke((Action)(() =>
                        {
                            if (Thread.CurrentThread != _windowThread) Interlocked.Increment(ref _boxesOffTheWindowThread);
                            box.Close();
                        }));
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        private int Messages(string start) => _messages.Count(m => m.StartsWith(start));

        private MainWindow Start(string project = null)
        {
            _window = new MainWindow(project);
            _windowThread = Thread.CurrentThread;
            _window.Show();
            for (int i = 0; i < 5; i++) Application.DoEvents();
            return _window;
        }

        private void CloseWindow()
        {
            if (_window == null || _window.IsDisposed) return;
            TreeManager.IsTreeChanged = false;
            _window.Close();
            _window.Dispose();
        }

        /// <summary>Keeps the window's message loop running (the exchange thread invokes into it) until done.</summary>
        internal static void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Acts on the first visible form that matches, once a modal loop shows it.</summary>
        private static void OnDialog(Func<Form, bool> match, Action<Form> act)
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
        }

        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

        /// <summary>Answers the connection dialog: the stand-in at 127.0.0.1:port; protocol 1 Modbus TCP, 2 RTU over TCP.</summary>
        private static void AnswerConnection(int port, int protocol, byte number = 1) => OnDialog(f => f is ConnectionForm, f =>
        {
            Find<CheckBox>(f, "_connectCheckBox").Checked = true;
            Find<ComboBox>(f, "_deviceNumberComboBox").Text = number.ToString();
            Find<ComboBox>(f, "_protocolComboBox").SelectedIndex = protocol;
            Find<TextBox>(f, "_ipTextBox").Text = "127.0.0.1";
            Find<NumericUpDown>(f, "_tcpPortUpDown").Value = port;
            Find<NumericUpDown>(f, "_timeoutUpDown").Value = 1000;
            Find<Button>(f, "_okButton").PerformClick();
        });

        /// <summary>Устройства → Добавить устройство → name, connected to the stand-in; waits until the identification is read.</summary>
        private TreeNode AddDevice(MainWindow w, string name, int port, int protocol, byte number = 1)
        {
            int connected = Messages(Connected);
            AnswerConnection(port, protocol, number);
            var devices = (ToolStripMenuItem)((ToolStripMenuItem)w.MainMenuStrip.Items["_devicesItem"]).DropDownItems["_addDeviceItem"];
            devices.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == name).PerformClick();
            Until(() => Messages(Connected) > connected);
            return DeviceNodes().Last();
        }

        private static TreeNode[] DeviceNodes() => TreeManager.Tree.Nodes[0].Nodes.Cast<TreeNode>().ToArray();

        /// <summary>What a right click on the device node shows.</summary>
        private static ToolStripItem[] DeviceMenu(TreeNode node)
        {
            TreeManager.Tree.SelectedNode = node;
            return MenuManager.AddDeleteItem(MenuManager.CreateDeviceNodeMenu(
                new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0))).Items.Cast<ToolStripItem>().ToArray();
        }

        private static string[] DeviceMenuTexts(TreeNode node) => DeviceMenu(node).Select(i => i.Text).ToArray();

        private static void Click(TreeNode node, string text) => DeviceMenu(node).Single(i => i.Text == text).PerformClick();

        [Theory]
        [InlineData(1, ModbusType.ModbusTcp)]
        [InlineData(2, ModbusType.ModbusOnTcp)]
        public void AddedDeviceReadsItsIdentificationAndShowsItsFormNodes(int protocol, ModbusType type)
        {
            using (var dev = StandIn.Start("mpz02.map"))
            {
                TreeNode node = AddDevice(Start(), "МПЗ-02pro", dev.Port, protocol);

                Assert.Equal("№1 МПЗ-02pro (MPZ-02PRO ver.2.16 (TCP))", node.Text);
                Assert.Equal(type, ((Device)node.Tag).MB.ModbusType);
                Assert.Equal(4, node.Nodes.Count);
            }
        }

        [Fact]
        public void DeviceMenuChangesTheConnectionShowsTheInformationSavesTheLogAndDisconnects()
        {
            using (var dev = StandIn.Start("device.map"))
            {
                TreeNode node = AddDevice(Start(), "МПЗ-03", dev.Port, 1);
                var device = (Device)node.Tag;

                Click(node, "Включить логгирование");
                AnswerConnection(dev.Port, 2);
                TreeManager.IsTreeChanged = false;
                Click(node, "Подключиться");
                Until(() => Messages(Connected) == 2 && device.Info.ConnectionPort == DeviceInfo.ConnectionPortEnum.TCPIP);
                Assert.True(TreeManager.IsTreeChanged);
                Assert.Equal(ModbusType.ModbusOnTcp, device.MB.ModbusType);
                Assert.Equal("№1 МПЗ-03 (MR762 ver.3.00 (TCP))", node.Text);

                string info = null;
                OnDialog(f => f is AboutDevice, f => { info = Find<Label>(f, "_infoLabel").Text; f.Close(); });
                Click(node, "Посмотреть информацию об устройстве");
                Assert.Contains("Устройство: MR762\nВерсия: 3.00", info);
                Assert.Contains("Порт подключения: TCPIP", info);

                Click(node, "Отключить логгирование");
                string log = File.ReadAllText(Directory.GetFiles("Logs").Single());
                Assert.Contains("Запрос version1", log);
                Assert.Contains("Ответ LoadPort1", log);

                Click(node, "Отключиться");
                Assert.False(device.MB.NetworkEnabled);
                Assert.Equal("№1 МПЗ-03 (оффлайн-режим ver.3.00)", node.Text);
                Assert.Equal(new[] { "Подключиться", "Сменить подпись устройства", "Включить логгирование", "", "Удалить" }, DeviceMenuTexts(node));
                AnswerConnection(dev.Port, 1);
                Click(node, "Подключиться");
                Until(() => Messages(Connected) == 3);
                Assert.Equal("№1 МПЗ-03 (MR762 ver.3.00 (TCP))", node.Text);
            }
        }

        [Fact]
        public void SavedProjectReconnectsItsTcpAndRtuOverTcpDevicesAfterRestart()
        {
            string path = Path.GetFullPath("two.xml");
            using (var dev = StandIn.Start("mpz02.map"))
            {
                MainWindow w = Start();
                AddDevice(w, "МПЗ-02pro", dev.Port, 1);
                AddDevice(w, "МПЗ-02pro", dev.Port, 2, 2);
                // what File → Save project does with the chosen file
                Assert.True(ProjectLoader.SaveProject(path, TreeManager.Tree, NodeManager.Images.List));
                CloseWindow();

                Start(path);

                Device[] devices = DeviceNodes().Select(n => (Device)n.Tag).ToArray();
                Assert.Equal(new[] { ModbusType.ModbusTcp, ModbusType.ModbusOnTcp }, devices.Select(d => d.MB.ModbusType).ToArray());
                foreach (Device device in devices)
                {
                    Assert.True(device.MB.NetworkEnabled);
                    device.LoadVersion(device);
                }
                Until(() => Messages(Connected) == 4);
                Assert.Equal(0, Messages("Для устройства"));
            }
        }

        [Fact]
        public void LostLinkWithADeviceWindowOpenIsReportedAndShownAndReconnectsOnceTheDeviceIsBack()
        {
            int port;
            TreeNode node;
            using (var dev = StandIn.Start("mpz02.map"))
            {
                port = dev.Port;
                node = AddDevice(Start(), "МПЗ-02pro", port, 1);
                // what a double click on the form node does; the open form keeps reading the device
                FormManager.Activate((Device)node.Tag, (Type)node.Nodes.Cast<TreeNode>().Single(n => n.Text == "Измерения").Tag);
                Until(() => ((Device)node.Tag).MB.Ok > 10);
            }
            Until(() => node.Text == "№1 МПЗ-02pro (оффлайн-режим ver.2.16)");
            Assert.Equal(1, Messages("Невозможно установить соединение"));
            // the message and the reconnection attempt were shown on the window's thread, not the exchange thread
            Assert.Equal(0, _boxesOffTheWindowThread);
            Assert.Equal(new[] { "Подключиться", "Сменить подпись устройства", "Включить логгирование", "", "Удалить" }, DeviceMenuTexts(node));

            AnswerConnection(port, 1);
            Click(node, "Подключиться");
            Assert.Equal(1, Messages("Не удалось подключиться к 127.0.0.1:" + port));

            using (StandIn.Start("mpz02.map", null, port))
            {
                AnswerConnection(port, 1);
                Click(node, "Подключиться");
                Until(() => Messages(Connected) == 2);
                Assert.Equal("№1 МПЗ-02pro (MPZ-02PRO ver.2.16 (TCP))", node.Text);
                Assert.Contains("Отключиться", DeviceMenuTexts(node));
                // closed while the device answers: the open form's link is not lost after the test
                CloseWindow();
            }
        }
    }
}

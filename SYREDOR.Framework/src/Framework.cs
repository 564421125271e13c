using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Framework.BusinessLogic;
using SYREDOR.Framework.Properties;
using Unicon.Common.Logging;

namespace SYREDOR.Framework
{
    /// <summary>
    /// Главное окно: дерево проекта, окна устройств (MDI), окно сообщений и меню
    /// </summary>
    public class Framework : Form
    {
        #region Static members

        public static Framework MainWindow { get; private set; }

        public static MsgBox Log { get; private set; }

        /// <summary>
        /// Идет загрузка проекта
        /// </summary>
        public static bool IsProjectOpening { get; set; }

        #endregion Static members

        #region Settings

        public bool ShowOk { get; set; }

        public bool ShowFail { get; set; } = true;

        public bool Autosave { get; set; }

        public bool AutoLoadSetpoints { get; set; } = true;

        public bool UpdateWeb { get; set; }

        public DateTime LastVersionTime { get; set; }

        public bool IsEnableSignatures { get; set; }

        #endregion Settings

        private readonly TreeView _tree = new TreeView { Name = "_tree", Dock = DockStyle.Left, Width = 260, HideSelection = false };
        private readonly ImageList _images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
        private readonly MenuStrip _menu = new MenuStrip { Name = "_menu" };
        private readonly ToolStripMenuItem _addDeviceItem = new ToolStripMenuItem("Добавить устройство") { Name = "_addDeviceItem" };
        /// <summary>
        /// Все загруженные типы устройств: подменю "Добавить устройство" и контекстное меню узла проекта
        /// </summary>
        private readonly ContextMenuStrip _addDeviceMenu = new ContextMenuStrip { Name = "_addDeviceMenu" };
        private readonly ContextMenuStrip _projectNodeMenu = new ContextMenuStrip { Name = "_projectNodeMenu" };
        private readonly MenuManager _menuManager;
        private readonly string _startProject;
        private string _projectPath;

        public Framework() : this(null)
        {
        }

        /// <param name="projectPath">Проект, открываемый при запуске (null - новый проект)</param>
        public Framework(string projectPath)
        {
            this._startProject = projectPath;
            this.Text = "SYREDOR";
            this.Icon = Resources.App;
            this.Size = new Size(1024, 720);

            this.IsMdiContainer = true;
            MainWindow = this;
            FormManager.ParentForm = this;
            Log = new MsgBox { Name = "_log", Dock = DockStyle.Bottom, Height = 110, IntegralHeight = false };

            this._images.Images.Add(Resources.newproject);
            NodeManager.Images = new ImageIndexHash(this._images);
            foreach (KeyValuePair<Type, Image> kv in DllLoader.DeviceImageHash)
            {
                NodeManager.Images.AddImage(kv.Value, kv.Key);
            }
            // Изображения форм идут в том же порядке, что и их названия
            NodeManager.Images.AddImages(DllLoader.GetFormImages(), DllLoader.FormNameHash.Keys.ToArray());
            this._tree.ImageList = this._images;

            TreeManager.Tree = this._tree;
            this._tree.NodeMouseClick += this.OnTreeNodeMouseClick;
            this._tree.NodeMouseDoubleClick += this.OnTreeNodeMouseDoubleClick;
            this._tree.KeyDown += this.OnTreeKeyDown;

            ProjectLoader.LoadSettings(this);
            Device.SetAutiloadSetpoint(this.AutoLoadSetpoints);
            Device.SetEnableSignatures(this.IsEnableSignatures);

            this._menuManager = new MenuManager();
            this._menuManager.AddDeviceItems(this._addDeviceMenu, DllLoader.DeviceTypes);
            this._menuManager.AddDeviceItems(this._projectNodeMenu, DllLoader.DeviceTypes);
            this._addDeviceItem.DropDown = this._addDeviceMenu;

            this.CreateMenu();
            this.Controls.Add(new Splitter { Dock = DockStyle.Left });
            this.Controls.Add(this._tree);
            this.Controls.Add(new Splitter { Dock = DockStyle.Bottom });
            this.Controls.Add(Log);
            this.Controls.Add(this._menu);
            this.MainMenuStrip = this._menu;

            this.Shown += this.OnShown;
            this.FormClosing += this.OnFormClosing;
        }

        /// <summary>
        /// Выполняет действие в потоке окна (вызывается и из потоков обмена)
        /// </summary>
        public void InvokeAction(Action action)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(action);
            }
            else
            {
                action();
            }
        }

        private void CreateMenu()
        {
            ToolStripMenuItem file = new ToolStripMenuItem("Файл") { Name = "_fileItem" };
            file.DropDownItems.Add(new ToolStripMenuItem("Новый проект", Resources.filenew, (s, e) => this.NewProject()) { Name = "_newProjectItem" });
            file.DropDownItems.Add(new ToolStripMenuItem("Открыть проект...", Resources.fileopenproject, (s, e) => this.OpenProject()) { Name = "_openProjectItem" });
            file.DropDownItems.Add(new ToolStripMenuItem("Сохранить проект", Resources.filesaveproject, (s, e) => this.SaveProject(this._projectPath)) { Name = "_saveProjectItem" });
            file.DropDownItems.Add(new ToolStripMenuItem("Сохранить проект как...", null, (s, e) => this.SaveProject(null)) { Name = "_saveProjectAsItem" });
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add(new ToolStripMenuItem("Выход", null, (s, e) => this.Close()) { Name = "_exitItem" });

            ToolStripMenuItem devices = new ToolStripMenuItem("Устройства") { Name = "_devicesItem" };
            devices.DropDownItems.Add(this._addDeviceItem);

            ToolStripMenuItem window = new ToolStripMenuItem("Окно") { Name = "_windowItem" };
            window.DropDownItems.Add(new ToolStripMenuItem("Закрыть все", null, (s, e) => FormManager.CloseAll()) { Name = "_closeAllItem" });
            window.DropDownItems.Add(new ToolStripMenuItem("Свернуть все", null, (s, e) => FormManager.MinimizeAll()) { Name = "_minimizeAllItem" });
            window.DropDownItems.Add(new ToolStripMenuItem("Показать все", null, (s, e) => FormManager.ShowAll()) { Name = "_showAllItem" });

            ToolStripMenuItem settings = new ToolStripMenuItem("Настройки") { Name = "_settingsItem" };
            settings.DropDownItems.Add(this.CreateSettingItem("Показывать успешные обмены", () => this.ShowOk, v => this.ShowOk = v));
            settings.DropDownItems.Add(this.CreateSettingItem("Показывать ошибки обмена", () => this.ShowFail, v => this.ShowFail = v));
            settings.DropDownItems.Add(this.CreateSettingItem("Загружать уставки при открытии", () => this.AutoLoadSetpoints,
                v => Device.SetAutiloadSetpoint(this.AutoLoadSetpoints = v)));
            settings.DropDownItems.Add(this.CreateSettingItem("Запись подписей сигналов", () => this.IsEnableSignatures,
                v => Device.SetEnableSignatures(this.IsEnableSignatures = v)));

            this._menu.Items.AddRange(new ToolStripItem[] { file, devices, window, settings });
        }

        private ToolStripMenuItem CreateSettingItem(string text, Func<bool> get, Action<bool> set)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text) { CheckOnClick = true, Checked = get() };
            item.Click += (s, e) => set(item.Checked);
            return item;
        }

        #region Project

        private void OnShown(object sender, EventArgs e)
        {
            if (this._startProject != null)
            {
                this.LoadProject(this._startProject);
            }
            else
            {
                this.NewProject();
            }
        }

        /// <summary>
        /// Закрывает текущий проект; false, если пользователь отказался
        /// </summary>
        private bool CloseProject()
        {
            if (TreeManager.IsTreeChanged && this._tree.Nodes.Count != 0)
            {
                DialogResult res = MessageBox.Show(this, "Сохранить изменения в проекте?", this.Text,
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (res == DialogResult.Cancel || (res == DialogResult.Yes && !this.SaveProject(this._projectPath)))
                {
                    return false;
                }
            }
            FormManager.CloseAll();
            foreach (Device device in DeviceManager.GetDevices())
            {
                device.MB.Dispose();
            }
            TreeManager.RemoveProjectNode();
            return true;
        }

        private void NewProject()
        {
            if (!this.CloseProject()) return;
            TreeManager.AddProjectNode();
            // Пустой новый проект сохранять незачем
            TreeManager.IsTreeChanged = false;
            this._projectPath = null;
        }

        private void OpenProject()
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = ProjectFilter, InitialDirectory = ProjectDirectory })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK && this.CloseProject())
                {
                    this.LoadProject(dlg.FileName);
                }
            }
        }

        private void LoadProject(string path)
        {
            IsProjectOpening = true;
            try
            {
                ProjectLoader.LoadProject(path, this._tree, this._images);
                this._projectPath = path;
            }
            catch (Exception e)
            {
                MessageBox.Show(this, "Не удалось открыть проект " + path + ".\n" + e.Message, "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                IsProjectOpening = false;
            }
            if (this._tree.Nodes.Count == 0)
            {
                // Проект не открыт: новый проект не сохраняется поверх его файла
                TreeManager.AddProjectNode();
                TreeManager.IsTreeChanged = false;
                this._projectPath = null;
            }
            foreach (Device device in DeviceManager.GetDevices())
            {
                Log.AddDevice(device);
            }
        }

        /// <summary>
        /// Сохраняет проект в path (null - спросить файл); false, если проект не сохранен
        /// </summary>
        private bool SaveProject(string path)
        {
            if (path == null)
            {
                using (SaveFileDialog dlg = new SaveFileDialog { Filter = ProjectFilter, InitialDirectory = ProjectDirectory })
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK) return false;
                    path = dlg.FileName;
                }
            }
            if (!ProjectLoader.SaveProject(path, this._tree, this._images)) return false;
            this._projectPath = path;
            TreeManager.IsTreeChanged = false;
            return true;
        }

        private const string ProjectFilter = "Проекты (*.xml)|*.xml|Все файлы (*.*)|*.*";

        private static string ProjectDirectory => Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Projects")).FullName;

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.CloseProject())
            {
                e.Cancel = true;
                return;
            }
            if (!Logger.LogIsEmpty)
            {
                Logger.SaveLog();
            }
            ProjectLoader.SaveSettings(this);
            ProjectLoader.Close();
        }

        #endregion Project

        #region Tree events

        private void OnTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            this._tree.SelectedNode = e.Node;
            if (NodeManager.IsDeviceNode(e.Node))
            {
                ContextMenuStrip menu = MenuManager.CreateDeviceNodeMenu(e);
                if (NodeManager.IsDeletable(e.Node))
                {
                    MenuManager.AddDeleteItem(menu);
                }
                menu.Show(this._tree, e.Location);
            }
            else if (NodeManager.IsProjectNode(e.Node))
            {
                this._projectNodeMenu.Show(this._tree, e.Location);
            }
        }

        private void OnTreeNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (NodeManager.IsPageNode(e.Node))
            {
                Device device = TreeManager.FindDevice(e.Node);
                if (device != null)
                {
                    FormManager.Activate(device, (Type)e.Node.Tag);
                }
            }
            else if (NodeManager.IsDeviceNode(e.Node))
            {
                TreeManager.ActiveNode = e.Node;
            }
        }

        private void OnTreeKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && NodeManager.IsDeletable(this._tree.SelectedNode))
            {
                TreeManager.OnRemoveNode(this._tree.SelectedNode);
            }
        }

        #endregion Tree events
    }
}

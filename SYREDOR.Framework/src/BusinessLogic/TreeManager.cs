/*
 * Maintains the device tree of a project in a static WinForms TreeView together with a static list
 * of the devices it shows, and keeps the two in step as devices are added, identified, renamed and
 * removed. Adding a device creates its node under the project root and subscribes to the device's
 * connection, number, version and port events. The version handlers, run under a shared lock,
 * either pick a version from the device's answer or ask the user, then rebuild the device's form
 * nodes and caption. Tree edits from these handlers are marshalled to the control's thread through
 * Invoke, and removal disposes the Modbus link only when no other listed device shares the port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using SYREDOR.Devices;
using SYREDOR.Forms;
using SYREDOR.Interfaces;
using System.Windows.Forms;
using SYREDOR.MBServer;
using Unicon.Common.Logging;

namespace SYREDOR.Framework.BusinessLogic
{
    public class TreeManager
    {
        /// <summary>
        /// Registry of every device added through AddDeviceNode; CloseModbus reads it to tell
        /// whether another device still uses the same port number.
        /// </summary>
        private static readonly List<Device> _devices = new List<Device>();
        /// <summary>
        /// Lock taken by the version and port handlers, so that only one of them initialises a
        /// device and edits its node at a time.
        /// </summary>
        private static readonly object _synsObj = new object();
        private static TreeView _tree;
        private static TreeNode _activeNode;
        private static DeviceDlgInfo _deviceDlgInfo;

        /// <summary>
        /// Set to true by every tree edit in this class and never reset here, so callers can use it
        /// as an unsaved-changes flag.
        /// </summary>
        public static bool IsTreeChanged { get; set; } = false;

        #region [Public events]

        /// <summary>
        /// Событие изменения активного узла
        /// </summary>
        public static event ActiveNodeChangedHandler ActiveNodeChanged;

        #endregion [Public events]

        #region [Properties]

        /// <summary>
        ///  Список подключенных устройств в проекте
        /// </summary>
        public static List<Device> Device => _devices;

        /// <summary>
        ///  Дерево проекта
        /// </summary>
        public static TreeView Tree
        {
            get { return _tree; }
            set { _tree = value; }
        }

        /// <summary>
        ///     Выделенный элемент в таблице устройств
        /// </summary>
        public static TreeNode SelectedNode
        {
            get
            {
                return _tree.SelectedNode;
            }
        }

        /// <summary>
        /// Read by OnDeviceVersionLoadFail to decide whether a version-choice dialog may be shown;
        /// AddDeviceNode sets it to false for each versioned device before loading starts.
        /// </summary>
        public static bool ShowFrom { get; set; }

        /// <summary>
        ///  Активный элемент в таблице устройств
        /// </summary>
        public static TreeNode ActiveNode
        {
            get { return _activeNode; }
            set
            {
                // Returns the previous active node to a regular font before the new node is
                // bolded, so at most one node is bold at a time.
                if (_activeNode != null)
                {
                    _activeNode.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Regular);
                    // The text is assigned back to itself after the font change, so the control
                    // lays the label out again with the new font.
                    _activeNode.Text = _activeNode.Text;
                }
                _activeNode = value;
                if (_activeNode != null)
                {
                    _activeNode.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);
                    _activeNode.Text = _activeNode.Text;
                    _activeNode = value;
                }
                // The event fires on every assignment, even when the value is null or the same
                // node, and the arguments carry the node after the change.
                IsTreeChanged = true;
                ActiveNodeChangedEventArgs args = new ActiveNodeChangedEventArgs(_activeNode);
                ActiveNodeChanged?.Invoke(args);
            }
        }

        #endregion [Properties]

        #region [Public members]

        public static void OnRemoveNode(TreeNode node)
        {
            try
            {
                // Device nodes are removed only after the user confirms with OK, and they go
                // through RemoveDeviceNode so that their forms, log and port are handled too.
                if (NodeManager.IsDeviceNode(node))
                {
                    if (MessageBox.Show(
                            "Удалить устройство " + ((INodeView)node.Tag)?.NodeName + "?",
                            "Bastion config22",
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Warning
                        )
                        == DialogResult.OK
                    )
                    {
                        RemoveDeviceNode(node, true);
                    }
                }
                else
                {
                    // Any other node is detached from its parent with no confirmation; a root
                    // node, whose Parent is null, ends in the empty catch and stays in the tree.
                    node.Parent.Nodes.Remove(node);
                    IsTreeChanged = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the caption of a device node from its number, node name, optional user caption
        /// and a status string, then hands it to the string overload, which sets it on the tree's
        /// thread.
        /// </summary>
        public static void ReplaceText(TreeNode node, Device device)
        {
            if (node == null) return;
            string deviceVersionStr;
            // The status string depends on whether the device is connected in connection mode; any
            // other case yields the offline text, which never adds a " (TCP)" suffix.
            if (device.IsConnect && device.DeviceDlgInfo.IsConnectionMode)
            {
                if (device.MB.ModbusType == ModbusType.ModbusRtu)
                {
                    // A version containing "МЛК" is shown as it is, while other devices show their
                    // reported type plus " ver." and the device version when HaveVersion is set.
                    if (device.Info.Version.IndexOf("МЛК", StringComparison.Ordinal) != -1)
                    {
                        deviceVersionStr = device.IsConnect ? device.Info.Version : "нет связи с " + device.Info.Version;
                    }
                    else
                    {
                        deviceVersionStr = device.IsConnect ? device.Info.Type : "нет связи с устройством";
                        if (deviceVersionStr == "RZT110N")
                        {
                            deviceVersionStr = "РЗT-110";
                        }
                        if (device.HaveVersion) deviceVersionStr += " ver." + device.DeviceVersion;
                        // For node names containing "МР-сеть" the status string is emptied, which
                        // drops the parentheses in the caption when there is no user caption.
                        if (((INodeView)device).NodeName.Contains("МР-сеть"))
                        {
                            deviceVersionStr = string.Empty;
                        }
                    }
                }
                else
                {
                    if (device.Info.Version.IndexOf("МЛК", StringComparison.Ordinal) != -1)
                    {
                        deviceVersionStr = device.IsConnect ? device.Info.Version + " (TCP)" : "нет связи с " + device.Info.Version;
                    }
                    else
                    {
                        deviceVersionStr = device.IsConnect ? device.Info.Type : "нет связи с устройством";
                        if (deviceVersionStr == "RZT110N")
                        {
                            deviceVersionStr = "РЗT-110";
                        }
                        if (device.HaveVersion) deviceVersionStr += " ver." + device.DeviceVersion + " (TCP)";
                        if (((INodeView)device).NodeName.Contains("МР-сеть"))
                        {
                            deviceVersionStr = string.Empty;
                        }
                    }
                }
            }
            else
            {
                // Offline text; with a version it becomes, for example, "оффлайн-режим ver.2.0"
                // when Info.Version is "2.0".
                deviceVersionStr = "оффлайн-режим";
                if (device.HaveVersion)
                {
                    // The device class is told apart by the string ToString returns; for that
                    // class the device type comes first, as in "<type> оффлайн-режим ver.2.0".
                    if (device.ToString() == "SYREDOR.MRUNIVERSAL.MRUniversal")
                    {
                        deviceVersionStr = device.DeviceType  + " оффлайн-режим ver." + device.Info.Version;
                    }
                    else
                    {
                        deviceVersionStr += " ver." + device.Info.Version;
                    }
                }
            }

            
            // Example: number 3, node name "X", no caption and status "оффлайн-режим" give "№3 X
            // (оффлайн-режим)"; with caption "Cell" the same values give "№3 X [Cell]
            // (оффлайн-режим)".
            string text = string.IsNullOrEmpty(device.Caption) ? string.Format("№{0} {1} {2}", 
                device.DeviceNumber,
                ((INodeView)node.Tag).NodeName,
                string.IsNullOrEmpty(deviceVersionStr) ? string.Empty : "(" + deviceVersionStr + ")")
                : string.Format("№{0} {1} [{3}] ({2})", device.DeviceNumber,
                    ((INodeView)node.Tag).NodeName,
                    deviceVersionStr,
                    device.Caption);

            
            ReplaceText(node, text);
        }

        public static void ReplaceText(TreeNode node, string text)
        {
            // Invoke runs the assignment on the thread that owns the tree and blocks until it is
            // done, so Tree must be set and its handle created.
            Tree.Invoke(new ReplaceTextHandler(ReplaceTextImpl), node, text);
        }

        private static void ReplaceTextImpl(TreeNode node, string text)
        {
            node.Text = text;
        }

        public static void AddProjectNode()
        {
            _tree.Nodes.Add(NodeManager.CreateProjectNode());
            IsTreeChanged = true;
        }

        public static void AddDeviceNode(Device device, TreeNode parentNode, bool bSaveChanges)
        {
            // A project node is created when the tree is empty, because device nodes go under
            // Nodes[0] by default.
            if (_tree.Nodes.Count == 0)
            {
                AddProjectNode();
            }

            TreeNode node = NodeManager.CreateDeviceNode(device);

            // Versioned devices that will connect first show a "(подключение...)" suffix; the
            // version handlers later replace the whole caption.
            if (device.IsConnect && device.DeviceDlgInfo.IsConnectionMode && device.HaveVersion)
            {
                node.Text += "(подключение...)";
            }

            try
            {
               // Nodes named "Бастион-сеть" get their form nodes at once instead of waiting for a
               // version answer.
               if (((INodeView)device).NodeName == "Бастион-сеть")
               {
                   var t = DllLoader.GetFormTypes(device.GetType());
                   TreeNode[] nodes = NodeManager.CreateFormNodes(t).ToArray();
                   node.Nodes.AddRange(nodes);
               }
               if (parentNode == null)
               {
                    // With no parent given, the device goes under the first root node, which is
                    // the project node.
                    parentNode = _tree.Nodes[0];
               }
               parentNode.Nodes.Add(node);

            device.DeviceNumberChanged += DeviceManager.OnDeviceNumberChanged;
            device.DeviceConnectStateChanged += DeviceConnectStateChanged;

            if (device.HaveVersion)
            {
                // Clearing ShowFrom keeps OnDeviceVersionLoadFail from opening version dialogs
                // while the device is still being added.
                ShowFrom = false;
                device._versionOk += OnDeviceVersionLoadOk;
                device._versionFail += OnDeviceVersionLoadFail;
                device._portOk += OnPortLoadOk;
                device._portFail += OnPortLoadFail;
                // Loading starts only with a Modbus RTU connection that has a nonzero port number
                // or networking enabled, and only while connected; LoadVersion and LoadPort later
                // raise the handlers subscribed above.
                if (device.MB != null && device.MB.RtuConnection != null && (device.MB.RtuConnection.PortNum != 0 || device.MB.NetworkEnabled) && device.IsConnect)
                {
                    device.LoadVersion(device);
                    device.LoadPort(device);
                }
                else
                {
                    // Without a usable connection the failure handlers are called directly, so the
                    // node still gets form nodes and a caption, with version "1.0" if none was
                    // set.
                    OnDeviceVersionLoadFail(device);
                    OnPortLoadFail(device);
                }
            }
            else
            {
                // Devices without versions get their caption at once, since no version handler
                // will run for them.
                ReplaceText(GetDeviceNode(device), device);
            }

            if (device is ICustomizeNode) //после загрузки версии меняется виндовое дерево
            {
                ((ICustomizeNode) device).CustomNodeTextChanged += TreeManager_CustomNodeTextChanged;
            }

            // The device joins the registry only after its node and handlers are in place; if an
            // earlier step throws, the device is not added.
            _devices.Add(device);

            IsTreeChanged = true;

            Framework.MainWindow.InvokeAction(Tree.ExpandAll);
        }
            catch(Exception exception)
            {
                // Any exception stops the remaining steps and is reported only as a message box.
                MessageBox.Show(exception.Message);
            }
           
        }

        public static TreeNode GetDeviceNode(Device device)
        {
            // Searches from the first root node on the tree's thread for the node whose Tag is
            // this device instance, returning null when none is found.
            return (TreeNode)Tree.Invoke(new GetNodeHandler(GetNode), device, null);
        }

        public static void DeviceConnectStateChanged(Device device)
        {
            TreeNode node = GetDeviceNode(device);

            // On a lost connection the port is released first, before the caption changes to the
            // disconnected text.
            if (device.IsConnect == false)
            {
                // Connection loss closes the port unless other devices still use it.
                CloseModbus(device);
            }

            ReplaceText(node, device);
        }

        public static double ConvertVersionFromString(string[] version)
        {
            if (version != null)
            {
                try
                {
                    // Joins the two parts with the current culture's decimal separator after
                    // dropping "T" and "до ": ["T2", "05"] gives "2,05" under a comma culture and
                    // returns 2.05.
                    var sv = version[0].Replace("T", string.Empty) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + version[1].Replace("T", string.Empty);
                    sv = sv.Replace("до ", string.Empty);
                    return Convert.ToDouble(sv);
                }
                catch
                {
                    // An array shorter than two, or text that does not parse, returns 0.0, the
                    // same as a null array.
                    return 0.0;
                }
            }
            else return 0.0;
        }

        private static void TreeManager_CustomNodeTextChanged(object sender, CustomNodeTextEventArgs e)
        {
            // The sender is typed as object, so this uses the Tag-based search, which runs on the
            // calling thread and returns null when the node is gone.
            TreeNode node = GetNode(sender, null);

            if (node != null)
            {
                node.Text = e.Text;
            }
        }

        public static void OnDeviceVersionLoadFail(object sender)
        {
            // The whole handler runs under the shared lock, so a modal dialog opened here also
            // holds back the other version and port handlers until it closes.
            lock (_synsObj)
            {
                Device device = (Device)sender;

                if (device.DeviceVersion == null)
                {
                    device.DeviceVersion = string.Empty;
                }

                // Without a live tree handle nothing is rebuilt, because every tree edit below
                // goes through Invoke.
                if (Tree.IsHandleCreated && !Tree.IsDisposed)
                {
                    TreeNode node = GetDeviceNode(device);

                    try
                    {
                        IDeviceVersion deviceVersion = device as IDeviceVersion;
                        Type[] types;
                        if (deviceVersion != null)
                        {
                            // Dialogs appear only when ShowFrom has been set to true; otherwise
                            // the version stays as it is.
                            if (ShowFrom)
                            {
                                // Types starting with "МПЗ" or "MPZ" get a dialog that chooses
                                // both version and configuration; a null result keeps the current
                                // value.
                                if (device.DeviceType.StartsWith("МПЗ") || device.DeviceType.StartsWith("MPZ"))
                                {
                                    ChoiseDeviceNameAndType form = new ChoiseDeviceNameAndType(device.GetType(), device.DeviceType);
                                    form.ShowDialog();
                                    device.DeviceVersion = form.DeviceVersion ?? device.DeviceVersion;
                                    device.DevicePlant = form.DeviceConfig ?? device.DevicePlant;
                                }
                                else
                                {
                                    ChooseVersion version = new ChooseVersion(deviceVersion.Versions, ((INodeView)device).NodeName);
                                    if (version.ShowDialog() == DialogResult.OK)
                                    {
                                        device.DeviceVersion = version.Vers;
                                    }
                                }
                            }
                            // The form list is read only after any version choice above has been
                            // made.
                            types = deviceVersion.Forms;
                        }
                        else
                        {
                            types = DllLoader.GetFormTypes(device.GetType());
                        }
                        TreeNode[] nodes = NodeManager.CreateFormNodes(types).ToArray();
                        // ChangeNode replaces the children of the device node on the tree's
                        // thread; if anything throws first, the empty catch leaves the node found
                        // earlier.
                        node = (TreeNode)Tree.Invoke(new ChangeNodeHandler(ChangeNode), sender, null, nodes);
                    }
                    catch
                    {
                        
                    }

                    if (node?.Tag is INodeView)
                    {
                        // An empty version is shown as "1.0", so the caption always has a version
                        // in this path.
                        if(device.DeviceVersion == string.Empty)
                        {
                            device.DeviceVersion = "1.0";
                        }
                        ReplaceText(node, device);
                    }
                }
            }
        }

        public static void OnPortLoadOk(object sender)
        {
            lock (_synsObj)
            {
                Device device = (Device)sender;

                device.InitPort();
            }
        }

        public static void OnPortLoadFail(object sender)
        {
        }

        public static void OnDeviceVersionLoadOk(object sender)
        {

            lock (_synsObj)
            {

                Device device = (Device)sender;
                // Taken before InitVersion runs, so the version known before the device answered
                // can be compared afterwards.
                string oldVersion = device.Info.Version;
                #region [Установка параметров устройства]

                device.InitVersion();
               
                #endregion [Установка параметров устройства]


                // The node is looked up on the tree's thread; a null result makes the NodeName
                // read below throw outside any try block.
                TreeNode deviceNode = (TreeNode)Tree.Invoke(new GetNodeHandler(GetNode), sender, null);
                string deviceName = (deviceNode.Tag as INodeView).NodeName;
                // A node named "КЛ27" always gets version "1.00" and type "КЛ27", whatever the
                // device reported.
                if (deviceName == "КЛ27")
                {
                    device.DeviceVersion = "1.00";
                    device.Info.Type = "КЛ27";
                }
                // The user is warned only when both versions are non-empty and different; the
                // version read from the device is kept.
                if (!string.IsNullOrEmpty(device.DeviceVersion) &
                    !string.IsNullOrEmpty(oldVersion) && oldVersion != device.DeviceVersion)
                {
                    MessageBox.Show(
                        string.Format("Для устройства {0} версия не совпадает. Будет загружена версия из устройства",
                            device.DeviceNumber));
                }
                

                #region [Загрузка функционального модуля]

                try
                {
                    IDeviceVersion deviceVersion = device as IDeviceVersion;
                    Type[] types;
                    if (deviceVersion != null)
                    {
                        #region [Выбор версии]

                        // An empty version after initialisation means the device answer did not
                        // fix one, so the user chooses from the list the device provides.
                        if (device.DeviceVersion == string.Empty)
                        {
                            ChooseVersion version = new ChooseVersion(deviceVersion.Versions, ((INodeView)device).NodeName);
                            version.StartPosition = FormStartPosition.CenterParent;
                            DialogResult result = version.ShowDialog();
                            if (result == DialogResult.OK)
                            {
                                device.DeviceVersion = version.Vers;
                            }
                        }

                        #endregion [Выбор версии]

                        types = deviceVersion.Forms;
                    }
                    else
                    {
                        types = DllLoader.GetFormTypes(device.GetType());
                    }

                    TreeNode[] nodes = NodeManager.CreateFormNodes(types).ToArray();
                    deviceNode = (TreeNode)Tree.Invoke(new ChangeNodeHandler(ChangeNode), sender, null, nodes);
                }
                catch
                {
                    // A failure while building form nodes clears the version, and deviceNode keeps
                    // the node found before.
                    device.DeviceVersion = string.Empty;
                }

                #endregion [Загрузка функционального модуля]

                try
                {
                    var t = (deviceNode.Tag as INodeView)?.NodeName;
                    List<string> deviceNames = DllLoader.GetDeviceNames();
                    string message = string.Format("Подключенное устройство №{0} ", device.DeviceNumber);
                    // A known node name with a non-empty type refreshes the caption and announces
                    // the device, with "RZT110N" and "MR801" shown under their display names.
                    if (deviceNames.Contains(t) && device.Info.Type != string.Empty)
                    {
                        ReplaceText(deviceNode, device);
                        if (device.Info.Type == "RZT110N")
                        {
                            message += "РЗT-110 ПО В" + device.Info.Version;
                        }
                        else if (device.Info.Type == "MR801")
                        {
                            message += "МР801 В." + device.Info.Version;
                        }
                        Framework.MainWindow.InvokeAction(() =>
                            MessageBox.Show(
                                Framework.MainWindow,
                                message,
                                "Устройство"
                            )
                        );
                        Framework.MainWindow.InvokeAction(Tree.ExpandAll);

                    }
                    // A node name missing from the loaded device names means another device type
                    // answered on that port, so the device is removed, in the window's thread.
                    if (!deviceNames.Contains(t))
                    {
                        Framework.MainWindow.InvokeAction(() => RemoveDeviceNode(deviceNode, false));
                        MessageBox.Show(string.Format("К порту №{0} подключено другое устройство.", device.PortNum),
                            "Конфликт устройства " + t + ".", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception)
                {
                    // Any failure here, such as a null deviceNode, is reduced to a debug line.
                    Debug.WriteLine("НЕТ ДЕРЕВА");
                }
            }
        }

        public static void RemoveDeviceNode(TreeNode node, bool saveChanges)
        {
            if (NodeManager.IsDeviceNode(node))
            {
                // For device nodes, forms are closed and the log is saved before the port is
                // released and the device leaves the registry.
                Device device = node.Tag as Device;

                FormManager.Close(device);

                // The log is saved when this device's link logs or when the shared logger already
                // holds entries.
                if (device.MB.Logging || !Logger.LogIsEmpty)
                {
                    Logger.SaveLog();
                }

                // CloseModbus skips this device itself when checking for port sharing, so it gives
                // the same answer before or after the device leaves the list.
                CloseModbus(device);
                _devices.Remove(device);
            }


            // Each recursive call removes node.Nodes[i] from the collection, so i-- keeps the
            // index at 0 and the loop drains every child, including nested devices.
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                RemoveDeviceNode(node.Nodes[i], false);
                i--;
            }

            // Clearing through the property restores the regular font and raises ActiveNodeChanged
            // with a null node.
            if (node == ActiveNode)
            {
                ActiveNode = null;
            }

            node.Remove();
            IsTreeChanged = true;
        }

        /// <summary>
        /// освобождает порт
        /// </summary>
        public static void FreePort(TreeNode node)
        {
            if (NodeManager.IsDeviceNode(node))
            {
                // Closes forms and releases the port while leaving the node and the registry entry
                // in place, so the device can connect again later.
                Device device = node.Tag as Device;

                FormManager.Close(device);

                if (device.MB.Logging || !Logger.LogIsEmpty)
                {
                    Logger.SaveLog();
                }

                CloseModbus(device);
            }
        }

        public static void FreePortEmul(TreeNode node)
        {
            if (NodeManager.IsDeviceNode(node))
            {
                // Same as FreePort but keeps the device's forms open.
                Device device = node.Tag as Device;
                if (device.MB.Logging || !Logger.LogIsEmpty)
                {
                    Logger.SaveLog();
                }

                CloseModbus(device);
            }
        }

        public static void CloseModbus(Device device)
        {
            // Disposal happens with no RTU connection, with networking on, or when no other listed
            // device has the same port number: with A and B on port 3, removing A keeps the link
            // open, and removing B afterwards disposes it.
            if (device.MB.RtuConnection == null ||
                !_devices.Any(d => d.PortNum == device.PortNum && d != device) ||
                device.MB.NetworkEnabled)
            {
                device.MB.Dispose();
            }
        }

        public static void RemoveNode(TreeNode node, TreeNode parentNode)
        {
            // Walks the whole subtree under parentNode and removes every child that is the same
            // node instance, marking the tree changed for each removal.
            for (int i = 0; i < parentNode.Nodes.Count; i++)
            {
                if (node == parentNode.Nodes[i])
                {
                    parentNode.Nodes.Remove(node);
                    IsTreeChanged = true;
                }
                else
                {
                    RemoveNode(node, parentNode.Nodes[i]);
                }
            }
        }

        /// <summary>
        /// Clears all root nodes, not only the project node, and the device list; it neither frees
        /// ports nor marks the tree changed.
        /// </summary>
        public static void RemoveProjectNode()
        {
            if (_tree.Nodes.Count != 0)
            {
                _tree.Nodes.Clear();
            }
            _devices.Clear();
        }

        public static Device FindDevice(TreeNode node)
        {
            // Walks up through parents until a node tagged with a Device is found; null is
            // returned when the root is passed without one.
            if (node == null)
            {
                return null;
            }

            else if (node.Tag is Device)
            {
                return node.Tag as Device;
            }

            return FindDevice(node.Parent);
        }

        public static TreeNode GetNode(object Tag, TreeNode node)
        {
            try
            {
                TreeNode findedNode = null;

                // A null start means the search begins at the first root node only, and other root
                // nodes are never searched.
                if (node == null)
                {
                    node = Tree.Nodes[0];
                }

                // Tags are compared by reference, and the search is depth-first, returning the
                // first match in pre-order.
                if (node.Tag == Tag)
                {
                    findedNode = node;
                }
                else
                {
                    for (int i = 0; i < node.Nodes.Count; i++)
                    {
                        findedNode = GetNode(Tag, node.Nodes[i]);

                        if (findedNode != null)
                        {
                            return findedNode;
                        }
                    }
                }

                return findedNode;
            }
            catch
            {
                // Any exception, such as an empty tree with no Nodes[0], returns null and writes a
                // debug line.
                Debug.WriteLine("НЕТ ДЕРЕВА");
                return null;
            }
        }

        public static TreeNode ChangeNode(object Tag, TreeNode node, TreeNode[] formNodes)
        {
            // Finds the node tagged with the given object in the same pre-order as GetNode and
            // replaces its children with formNodes; unlike GetNode it does not catch exceptions.
            TreeNode findedNode = null;

            if (node == null)
            {
                node = Tree.Nodes[0];
            }

            if (node.Tag == Tag)
            {
                findedNode = node;
                // Old form nodes are cleared before the new ones are added, so repeated version
                // answers do not duplicate children.
                findedNode.Nodes.Clear();
                findedNode.Nodes.AddRange(formNodes);
            }
            else
            {
                for (int i = 0; i < node.Nodes.Count; i++)
                {
                    findedNode = ChangeNode(Tag, node.Nodes[i], formNodes);

                    if (findedNode != null)
                    {
                        return findedNode;
                    }
                }
            }

            return findedNode;
        }

        public static TreeNode GetNode(INodeView view, TreeNode parentNode)
        {
            // Matches by NodeManager.IsNodesEqual instead of by reference; parentNode must not be
            // null, since its Nodes collection is read whenever it does not match.
            TreeNode findedNode = null;

            if (NodeManager.IsNodesEqual(view, parentNode))
            {
                findedNode = parentNode;
            }
            else
            {
                for (int i = 0; i < parentNode.Nodes.Count; i++)
                {
                    findedNode = GetNode(view, parentNode.Nodes[i]);

                    if (findedNode != null)
                    {
                        return findedNode;
                    }
                }
            }

            return findedNode;
        }
        #endregion [Public members]
    }
}

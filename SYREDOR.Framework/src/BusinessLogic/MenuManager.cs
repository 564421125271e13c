/*
 * Builds the WinForms menus for adding, connecting and managing devices, and turns a menu click
 * into a device added to the project tree. Add-device items carry the device Type in their Tag. A
 * click creates the device through DeviceManager and then either adds it to TreeManager directly
 * or, when the device has a version but no connection, asks the user for its name and version in
 * OfflineMode. OfflineMode and the connected-version path both end in GetDeviceType, which maps
 * the device's type string and version to a loaded type, and in AddDeviceInProject, which rebuilds
 * the device as that type and adds it to the tree. The static DeviceAddBegin and DeviceAddEnd
 * events bracket each add, and the loadVersion field limits the version-read retry to one per
 * MpzClick or MrClick call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Forms;
using SYREDOR.Framework.Configuration;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using Unicon.Common.Configuration;
using Unicon.Common.Connection;
using Unicon.Common.DependencyInjection;
using Unicon.Common.Logging;

namespace SYREDOR.Framework.BusinessLogic
{
    /// <summary>
    /// Описывает меню
    /// </summary>
    public class MenuManager
    {
        /// <summary>
        /// Set to false at the start of MpzClick and MrClick and to true by the first
        /// OnDeviceVersionLoadFail call, so a failed version read is retried once per connect
        /// attempt.
        /// </summary>
        private bool loadVersion;
        /// <summary>
        /// Событие начала добавления устройства
        /// </summary>
        public static event DeviceAddHandler DeviceAddBegin;
        /// <summary>
        /// Событие окончания добавления устройства
        /// </summary>
        public static event DeviceAddHandler DeviceAddEnd;

        /// <summary>
        /// Удаляет из контекстного меню элементы устройств
        /// </summary>
        /// <param name="curMenu"></param>
        /// <param name="deviceTypes"></param>
        public static void RemoveDeviceItems(ContextMenuStrip curMenu, List<Type> deviceTypes)
        {
            // Each type is looked up in both DllLoader dictionaries; a type missing from either
            // one is skipped, and the menu item built below is only used for its text.
            foreach (Type type in deviceTypes)
            {
                string name;
                Image icon;
                try
                {
                    name = DllLoader.DeviceNameHash[type];
                    icon = DllLoader.DeviceImageHash[type];
                }
                catch (KeyNotFoundException)
                {
                    continue;
                }
                ToolStripMenuItem item = new ToolStripMenuItem(name, icon);
                if (IsMenuAdded(curMenu.Items, item))
                {
                    // Walks backwards so RemoveAt does not shift items that are still to be
                    // checked; every item with the same text is removed, not just the first.
                    for (int i = curMenu.Items.Count - 1; i >= 0; i--)
                    {
                        if (curMenu.Items[i].Text == item.Text)
                            curMenu.Items.RemoveAt(i);
                    }
                }
            }
        }
        /// <summary>
        /// Добавляет в кнопочку "Добавить устройство" выпадающего списка подменю
        /// </summary>
        /// <param name="button"></param>
        /// <param name="deviceTypes"></param>
        public void AddDeviceItems(ToolStripDropDownButton button, List<Type> deviceTypes)
        {
            // Uses the same fixed item set as the ToolStripMenuItem overload, but does not clear
            // the drop-down first.
            GetDeviseItems(button, deviceTypes, OnAddDeviceItemClick);
        }

        /// <summary>
        ///  Добавляет в контекстное меню элементы устройств
        /// </summary>
        /// <param name="curMenu"></param>
        /// <param name="deviceTypes"></param>
        public void AddDeviceItems(ContextMenuStrip curMenu, List<Type> deviceTypes)
        {
            // Adds one item per type found in both DllLoader dictionaries; the Tag holds the Type
            // so OnAddDeviceItemClick can create the device.
            foreach (Type type in deviceTypes)
            {
                string name;
                Image icon;
                try
                {
                    name = DllLoader.DeviceNameHash[type];
                    icon = DllLoader.DeviceImageHash[type];
                }
                catch (KeyNotFoundException)
                {
                    continue;
                }
                    
                    
                ToolStripMenuItem item = new ToolStripMenuItem(name, icon, this.OnAddDeviceItemClick);
                item.Tag = type;
                // Items are matched by text, so a second type whose name is already in the menu is
                // not added.
                if (!IsMenuAdded(curMenu.Items, item))
                {
                    curMenu.Items.Add(item);
                }
            }
        }
        /// <summary>
        /// Проверяет строку на отсутствие в коллекции
        /// </summary>
        /// <param name="menuColl">Коллекция строк меню</param>
        /// <param name="item">Добавляемая строка</param>
        /// <returns></returns>
        private static bool IsMenuAdded(ToolStripItemCollection menuColl, ToolStripMenuItem item)
        {
            // Scans the whole collection and returns true if any item has the same Text; icons,
            // Tags and handlers are not compared.
            bool ret = false;
            foreach (ToolStripMenuItem curr in menuColl)
            {
                if (curr.Text == item.Text)
                    ret = true;
            }
            return ret;
        }

        private void GetDeviseItems(ToolStripDropDownItem rootItem, List<Type> deviceTypes, EventHandler OnMenuClick)
        {
            // The МПЗ-02pro and МПЗ-03 items are built up front with fixed text and icons, and
            // they take their Tag from the type named exactly MPZ02 or MPZ03; if no such type is
            // in the list, their Tag stays null.
            List<ToolStripMenuItem> myTabsOther = new List<ToolStripMenuItem>();
            ToolStripMenuItem bastion = null;
            ToolStripMenuItem itemMpz02 = new ToolStripMenuItem("МПЗ-02pro", Properties.Resources.mr301, OnMenuClick);
            ToolStripMenuItem itemMpz03 = new ToolStripMenuItem("МПЗ-03", Properties.Resources.mr5, OnMenuClick);

            foreach (Type t in deviceTypes)
            {
                if (t.Name == "MPZ03")
                {
                    itemMpz03.Tag = t;
                }

                if (t.Name == "MPZ02")
                {
                    itemMpz02.Tag = t;
                }

                string name;
                Image icon;
                try
                {
                    // An item is built for each type present in both DllLoader dictionaries, and
                    // names already in the drop-down are skipped, but only the item named
                    // Бастион-сеть is kept for adding below.
                    name = DllLoader.DeviceNameHash[t];
                    icon = DllLoader.DeviceImageHash[t];
                }
                catch (KeyNotFoundException)
                {
                    continue;
                }
                ToolStripMenuItem item = new ToolStripMenuItem(name, icon, OnMenuClick);
                item.Tag = t;
                if (IsMenuAdded(rootItem.DropDownItems, item))
                    continue;
                if (name == "Бастион-сеть")
                {
                    bastion = item;
                }
                
            }

            ToolStripMenuItem[] arr = myTabsOther.ToArray();
            Array.Sort(arr, new DefCompare());
            // The drop-down receives at most three items, in this order: Бастион-сеть if found,
            // then МПЗ-02pro, then МПЗ-03. Example: types MPZ02, MPZ03 and one named Бастион-сеть
            // give exactly those three entries.
            if (bastion != null)
            {
                rootItem.DropDownItems.Add(bastion);
            }
            rootItem.DropDownItems.Add(itemMpz02);
            rootItem.DropDownItems.Add(itemMpz03);
        }

        /// <summary>
        /// Добавляет в кнопочку "Добавить устройство" выпадающего списка подменю
        /// </summary>
        /// <param name="rootItem"></param>
        /// <param name="deviceTypes"></param>
        public void AddDeviceItems(ToolStripMenuItem rootItem, List<Type> deviceTypes)
        {
            try
            {
                // Clearing first means IsMenuAdded in GetDeviseItems sees an empty drop-down, so
                // repeated calls rebuild the list instead of adding a second set.
                rootItem.DropDownItems.Clear();
                GetDeviseItems(rootItem, deviceTypes, OnAddDeviceItemClick);
            }
            catch (System.Reflection.TargetInvocationException err)
            {
                // Only a TargetInvocationException is caught here, and its inner exception's
                // message is shown; any other exception propagates to the caller.
                MessageBox.Show(err.InnerException.Message + ". Исправление ошибки средствами программы невозможно.");
            }
        }

        public void OnAddDeviceItemClick(object sender, EventArgs e)
        {
            // Handler for items built by AddDeviceItems and GetDeviseItems; the sender must be a
            // ToolStripMenuItem whose Tag holds the device Type.
            ToolStripMenuItem item = (ToolStripMenuItem) sender;

            // Begin is raised before creation, with a null device and the item's text as the name.
            DeviceAddBegin?.Invoke(new DeviceAddEventArgs(null, item.Text, true));

            Device device;
            // New devices are attached under the first top-level node, or with a null parent when
            // the tree is empty.
            TreeNode rootNode = (TreeManager.Tree.Nodes.Count == 0)
                ? null
                : TreeManager.Tree.Nodes[0];
            Type type = (Type)item.Tag;

            try 
            {
                device = DeviceManager.CreateDevice(type);
            } 
            catch (Exception error) 
            {
                // A creation failure shows the message and closes the bracket with DeviceAddEnd
                // carrying false.
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DeviceAddEnd?.Invoke(new DeviceAddEventArgs(null, item.Text, false));
                return;
            }

            if (device != null)
            {
                // A device that has a version but no connection goes to OfflineMode, which asks
                // for its details and adds it through GetDeviceType and AddDeviceInProject; that
                // path raises its own Begin/End pair. Otherwise the created device is added
                // directly.
                if (device.HaveVersion && !device.IsConnect)
                {
                    OfflineMode(device, device.DeviceDlgInfo, item.Text);
                }
                else
                {
                    TreeManager.AddDeviceNode(device, rootNode, true);
                    Framework.Log.AddDevice(device);
                    DeviceAddEnd?.Invoke(new DeviceAddEventArgs(device, item.Text, true));
                }
            }
        }

        /// <summary>
        /// Connect flow: shows the device number dialog and creates the device. If connection mode
        /// is off or the device is not connected, it goes to OfflineMode with the given name;
        /// otherwise it reads the version from the 0x500–0x510 address range and resolves the
        /// device type. Returns without action when the dialog yields null or creation throws.
        /// </summary>
        private void MpzClick(string name = "")
        {
            Device device;
            this.loadVersion = false;
            DeviceDlgInfo dlg = DeviceManager.ShowDeviceNumberDlg();
            if (dlg == null) return;
            try
            {
                device = DeviceManager.CreateDevice(dlg);
            }
            catch (Exception er)
            {
                MessageBox.Show("Не удалось создать устройство!\n" + er.Message, "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
                
            }
            if (device.DeviceDlgInfo.IsConnectionMode == false || device.IsConnect == false)
            {
                OfflineMode(device, dlg, name);
            }
            else
            {
                if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature))
                {
                    // With auto-discovery on, 700 is passed as the port's timeout before the
                    // version read.
                    StaticContainer.Container.Resolve<IRtuConnectionService>().SetMaxTimeoutIfLess(device.PortNum, 700);
                }

                // The retry handler is subscribed before the read, so a failed read can start once
                // more with the range set in OnDeviceVersionLoadFail.
                device._versionTaskFail += OnDeviceVersionLoadFail;
                device._infoSlot = new Device.slot(0x500, 0x510);
                // With auto-discovery, the read runs on the calling thread; otherwise it runs on a
                // pool task and this method blocks until that task ends. Both paths finish the
                // read before the connection state is checked below.
                if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature))
                {
                    device.LoadVersionTask(device);
                }
                else
                {
                    Task t = Task.Run(() => device.LoadVersionTask(device));
                    Task.WaitAll(t);
                }

                if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature) && FeaturesConfigHelpers.IsEnabled(FeaturesConfig.logDebugTasksFeature))
                {
                    Logger.SaveLog();
                }

                // The state is checked again because the version read may have left the device
                // disconnected; the user can then continue offline, which closes the Modbus link
                // first.
                if (dlg.IsConnectionMode == false || device.IsConnect == false)
                {
                    if (MessageBox.Show("Не удалось подключиться к устройству! \nПодключиться оффлайн?", "Внимание!", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        TreeManager.CloseModbus(device);
                        OfflineMode(device, dlg, "");
                    }
                }
                else
                {
                    // On success, the version is initialized and the device is rebuilt as its
                    // resolved type; with auto-discovery, the port's entry in the existing ports
                    // configuration is then updated.
                    GetDeviceVersionAndType(device);
                    if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature))
                    {
                        StaticContainer.Container.Resolve<IRtuConnectionService>().TryUpdateExistingPortsConfiguration(new List<string> { device.PortNum.ToString() });
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as MpzClick, but the first version read uses the wider 0x500–0x520 range and
        /// OfflineMode gets no name; a failed read retries with 0x500–0x510 through
        /// OnDeviceVersionLoadFail.
        /// </summary>
        private void MrClick()
        {
            Device device;
            this.loadVersion = false;
            DeviceDlgInfo dlg = DeviceManager.ShowDeviceNumberDlg();
            if (dlg == null) return;
            try
            {
                device = DeviceManager.CreateDevice(dlg);
            }
            catch (Exception er)
            {
                MessageBox.Show("Не удалось создать устройство!\n" + er.Message, "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (device.DeviceDlgInfo.IsConnectionMode == false || device.IsConnect == false)
            {
                OfflineMode(device, dlg);
            }
            else
            {
                if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature))
                {
                    StaticContainer.Container.Resolve<IRtuConnectionService>().SetMaxTimeoutIfLess(device.PortNum, 700);
                }

                device._versionTaskFail += OnDeviceVersionLoadFail;
                device._infoSlot = new Device.slot(0x500, 0x520);
                if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature))
                {
                    device.LoadVersionTask(device);
                }
                else
                {
                    Task t = Task.Run(() => device.LoadVersionTask(device));
                    Task.WaitAll(t);
                }

                if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature) && FeaturesConfigHelpers.IsEnabled(FeaturesConfig.logDebugTasksFeature))
                {
                    Logger.SaveLog();
                }

                if (dlg.IsConnectionMode == false || device.IsConnect == false)
                {
                    if (MessageBox.Show("Не удалось подключиться к устройству! \nПодключиться оффлайн?", "Внимание!", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        TreeManager.CloseModbus(device);
                        OfflineMode(device, dlg);
                    }
                }
                else
                {
                    GetDeviceVersionAndType(device);
                    if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature))
                    {
                        StaticContainer.Container.Resolve<IRtuConnectionService>().TryUpdateExistingPortsConfiguration(new List<string> { device.PortNum.ToString() });
                    }
                }
            }
        }

        private void OnDeviceVersionLoadFail(object sender)
        {
            // Called through device._versionTaskFail. The loadVersion guard lets only the first
            // failure after MpzClick or MrClick retry, so a second failure ends the attempts. The
            // retry sets the range to 0x500–0x510, removes the device's pending version query by
            // its name, and starts the read again.
            if (!loadVersion)
            {
                this.loadVersion = true;
                Device dev = (Device) sender;
                if(FeaturesConfigHelpers.IsEnabled(FeaturesConfig.autoDiscoverBehaviorFeature) && FeaturesConfigHelpers.IsEnabled(FeaturesConfig.logDebugTasksFeature))
                {
                    Logger.AddMessageToLog("Попытка чтения версии по адресу: [" + dev._infoSlot.Start.ToString("X") + "," + dev._infoSlot.End.ToString("X") + "] не удалась. Следующая будет по адресу: [0x500, 0x510]");
                }
                dev._infoSlot = new Device.slot(0x500, 0x510);
                dev.MB.RemoveQuery("version on task" + dev.DeviceNumber);
                dev.LoadVersionTask(dev);
            }
        }
        private void GetDeviceType(Device device, List<Type> deviceTypes)
        {
            Type devType;
            // Maps the upper-cased device type string to a loaded type by a substring of the type
            // name, using the version for some models, then passes the result to
            // AddDeviceInProject. An unknown type shows a message and adds nothing.
            switch (device.DeviceType.ToUpper())
            {
                case "MR100":
                    // List.Find returns the first type in list order whose name contains the
                    // substring, or null when none does; a null result is still passed on to
                    // AddDeviceInProject.
                    devType = deviceTypes.Find(x => x.Name.Contains("Mr100Device"));
                    break;
                case "MR300":
                    devType = deviceTypes.Find(x => x.Name.Contains("MR300"));
                    break;
                case "MR301":
                // Several device names, in Latin and Cyrillic letters, map to the same MPZ02 type.
                case "МПЗ-02PRO":
                case "MPZ-02PRO":
                    devType = deviceTypes.Find(x => x.Name.Contains("MPZ02"));
                    break;
                case "MR5":
                case "MPZ-03":
                case "MPZ-03M":
                case "MPZ-03PRO":
                case "MPZ-03TN":
                // Cyrillic spellings match because ToUpper also upper-cases Cyrillic letters; for
                // example, МПЗ-03м becomes МПЗ-03М and lands here.
                case "МПЗ-03":
                case "МПЗ-03М":
                case "МПЗ-03PRO":
                case "МПЗ-03ТН":
                    devType = deviceTypes.Find(x => x.Name.Contains("MPZ03"));
                    break;
                case "MR500":
                    devType = deviceTypes.Find(x => x.Name.Contains("MR500"));
                    break;
                case "MR550":
                    devType = deviceTypes.Find(x => x.Name.Contains("Mr550Device"));
                    break;
                case "MR600":
                    devType = deviceTypes.Find(x => x.Name.Contains("MR600"));
                    break;
                case "MR700":
                    devType = deviceTypes.Find(x => x.Name.Contains("MR700"));
                    break;
                case "MR730":
                    devType = deviceTypes.Find(x => x.Name.Contains("MR730"));
                    break;
                case "MR731":
                    devType = deviceTypes.Find(x => x.Name.Contains("Mr731Device"));
                    break;
                case "MR741":
                    try
                    {
                        // Version 3.09 and above uses the universal type: a version converting to
                        // 3.10 picks MRUniversal, and 3.08 picks TZL. If VersionConverter throws,
                        // the TZL type is used.
                        devType = Common.VersionConverter(device.DeviceVersion) >= 3.09
                            ? deviceTypes.Find(x => x.Name.Contains("MRUniversal"))
                            : deviceTypes.Find(x => x.Name.Contains("TZL"));
                    }
                    catch
                    {
                        devType = deviceTypes.Find(x => x.Name.Contains("TZL"));
                    }
                    break;
                case "MR750":
                    devType = deviceTypes.Find(x => x.Name.Contains("Mr750Device"));
                    break;
                case "MR761":
                    try
                    {
                        devType = Common.VersionConverter(device.DeviceVersion) >= 3.09
                            ? deviceTypes.Find(x => x.Name.Contains("MRUniversal"))
                            : deviceTypes.Find(x => x.Name.Contains("MR761"));
                    }
                    catch
                    {
                        devType = deviceTypes.Find(x => x.Name.Contains("MR761"));
                    }
                    break;
                case "MR761OBR":
                    try
                    {
                        // The threshold here is 3.1, so a version of 3.09 still maps to
                        // Mr761ObrDevice, while MR741, MR761 and MR762 switch at 3.09.
                        devType = Common.VersionConverter(device.DeviceVersion) >= 3.1
                            ? deviceTypes.Find(x => x.Name.Contains("MRUniversal"))
                            : deviceTypes.Find(x => x.Name.Contains("Mr761ObrDevice"));
                    }
                    catch
                    {
                        devType = deviceTypes.Find(x => x.Name.Contains("Mr761ObrDevice"));
                    }
                    break;
                case "MR762":
                    try
                    {
                        devType = Common.VersionConverter(device.DeviceVersion) >= 3.09
                            ? deviceTypes.Find(x => x.Name.Contains("MRUniversal"))
                            : deviceTypes.Find(x => x.Name.Contains("Mr762Device"));
                    }
                    catch
                    {
                        devType = deviceTypes.Find(x => x.Name.Contains("Mr762Device"));
                    }

                    break;
                case "MR763":
                    devType = deviceTypes.Find(x => x.Name.Contains("Mr763Device"));
                    break;
                case "MR771":
                    // Unlike the cases above, MR771 has no try/catch, so an exception from
                    // VersionConverter leaves this method.
                    devType = Common.VersionConverter(device.DeviceVersion) >= 1.14
                        ? deviceTypes.Find(x => x.Name.Contains("MRUniversal"))
                        : deviceTypes.Find(x => x.Name.Contains("Mr771"));
                    break;
                case "MR801":
                    // Version 3.0 and above looks for a name containing Mr7, and Find takes the
                    // first such type in DllLoader.DeviceTypes order; below 3.0, the UDZT type is
                    // used. This case has no catch either.
                    devType = Common.VersionConverter(device.DeviceVersion) >= 3.0
                        ? deviceTypes.Find(x => x.Name.Contains("Mr7"))
                        : deviceTypes.Find(x => x.Name.Contains("UDZT"));
                    break;
                case "MR801DVG":
                    devType = deviceTypes.Find(x => x.Name.Contains("MR801dvg"));
                    break;
                case "MR851":
                    devType = deviceTypes.Find(x => x.Name.Contains("Mr851Device"));
                    break;
                case "MR901":
                    try
                    {
                        // For MR901 and MR902, version 3.0 and above selects the newer type, and a
                        // conversion failure falls back to the older one.
                        devType = Common.VersionConverter(device.DeviceVersion) >= 3.0
                            ? deviceTypes.Find(x => x.Name.Contains("MR901New"))
                            : deviceTypes.Find(x => x.Name.Contains("Mr901Device"));
                    }
                    catch
                    {
                        devType = deviceTypes.Find(x => x.Name.Contains("Mr901Device"));
                    }

                    break;
                case "MR902":
                    try
                    {
                        devType = Common.VersionConverter(device.DeviceVersion) >= 3.0
                            ? deviceTypes.Find(x => x.Name.Contains("Mr902New"))
                            : deviceTypes.Find(x => x.Name.Contains("Mr902"));
                    }
                    catch
                    {
                        devType = deviceTypes.Find(x => x.Name.Contains("Mr902"));
                    }
                    break;
                default:
                    // Any type string not listed above ends here without adding the device.
                    MessageBox.Show("Тип устройства не определен.");
                    return;
            }
            AddDeviceInProject(devType, device);
        }


        private void GetDeviceVersionAndType(Device device)
        {
            // Initializes the version before type resolution, since several GetDeviceType cases
            // choose the type by version.
            device?.InitVersion();
            GetDeviceType(device, DllLoader.DeviceTypes);
        }


        private void OfflineMode(Device device, DeviceDlgInfo deviceDlgInfo, string name = "")
        {
            // Asks the user for type name, version, configuration and arc sensor; Cancel returns
            // without adding the device.
            ChoiseDeviceNameAndType choice = new ChoiseDeviceNameAndType(device.GetType(), name);
              if (choice.ShowDialog() == DialogResult.Cancel) return;
            // The dialog's choices are written into the device's Info before GetDeviceType reads
            // the device's type and version.
            device.DeviceNumber = deviceDlgInfo.DeviceNumber;
            device.Info.Type = choice.DeviceName;
            device.Info.Version = choice.DeviceVersion;
            device.Info.Plant = choice.DeviceConfig;
            device.Info.ArcSensor = choice.ArcSensor;
            GetDeviceType(device, DllLoader.DeviceTypes);
        }

        public void AddDeviceInProject(Type deviceType, Device oldDevice)
        {

            // Rebuilds the device as the resolved type, keeping the old device's dialog info and
            // Modbus object; the events carry the old device's type string as the name.
            DeviceAddBegin?.Invoke(new DeviceAddEventArgs(null, oldDevice.DeviceType, true));

            Device device;
            TreeNode rootNode = (TreeManager.Tree.Nodes.Count == 0)
                ? null
                : TreeManager.Tree.Nodes[0];

            try 
            {
                device = DeviceManager.CreateDeviceMR(deviceType, oldDevice.DeviceDlgInfo, oldDevice.MB);
                // Info is taken from the old device, so the type, version and configuration chosen
                // in OfflineMode carry over.
                device.Info = oldDevice.Info;
            } 
            catch (Exception error) 
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DeviceAddEnd?.Invoke(new DeviceAddEventArgs(null, oldDevice.DeviceType, false));
                return;
            }

            // Only a successful creation adds the node, logs the device and raises DeviceAddEnd
            // with true.
            TreeManager.AddDeviceNode(device, rootNode, true);
            Framework.Log.AddDevice(device);
            DeviceAddEnd?.Invoke(new DeviceAddEventArgs(device, oldDevice.DeviceType, true));
        }

        /// <summary>
        /// Добавляет в контекстное меню вузла устройства элемент "Удалить"
        /// </summary>
        /// <param name="menu"></param>
        public static ContextMenuStrip AddDeleteItem(ContextMenuStrip menu)
        {
            // A separator goes in only when items already exist, so Удалить never starts with one;
            // the same menu is returned for chaining.
            if (menu.Items.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
            }
            menu.Items.Add("Удалить", Properties.Resources.delete, OnDeleteItemClick);
            return menu;
        }

        private static void OnDeleteItemClick(object sender, EventArgs e)
        {
            // Removes whichever node is selected in the tree at click time.
            TreeManager.OnRemoveNode(TreeManager.Tree.SelectedNode);
        }

        /// <summary>
        /// Создает контекстное меню для вузла устройства
        /// </summary>
        public static ContextMenuStrip CreateDeviceNodeMenu(TreeNodeMouseClickEventArgs e)
        {
            // Non-device nodes get an empty menu. Each action runs through MainWindow.InvokeAction
            // and uses the device taken from the node's Tag when the menu was built.
            ContextMenuStrip nodeMenu = new ContextMenuStrip();
            string switchText;
            ToolStripMenuItem item;

        if (NodeManager.IsDeviceNode(e.Node))
        { 
            SYREDOR.Devices.Device currentDevice = (Device)(e.Node.Tag);

            nodeMenu.Items.Add("Подключиться", new Bitmap(10, 10), new EventHandler((sender, args) => Framework.MainWindow.InvokeAction(() =>
            {
                // Initializes Modbus first, then shows the connection form prefilled from the
                // device's current DeviceDlgInfo, with Modbus id 1 and an empty port list.
                DeviceManager.ModbusInit();
                List<int> ports = new List<int>(256);
                byte modbusId = 0x01;
                string deviceName = string.Empty;
                try
                {
                    // If reading NodeName throws, the name stays empty and the form still opens.
                    deviceName = (currentDevice as INodeView)?.NodeName;
                }
                catch (Exception)
                {
                    //ValidationFailures всплывают без конкретных причин
                }
                Forms.DeviceConnectionForm.DeviceConnectionForm form = new Forms.DeviceConnectionForm.DeviceConnectionForm(deviceName,
                    DeviceManager.PortNumbers, ports, true, modbusId);
                DeviceDlgInfo dlgInfo = form.ShowDialog(currentDevice.DeviceDlgInfo);
                // Nothing changes unless OK was pressed; after that, the new settings are stored
                // and the tree is marked changed even if connecting fails below.
                if (!dlgInfo.IsOkPressed) return;

                currentDevice.DeviceDlgInfo = dlgInfo;
                TreeManager.IsTreeChanged = true;

                if (dlgInfo.IsConnectionMode == false)
                {
                    // Choosing offline mode disposes the Modbus link and hands the device to
                    // TreeManager's version-fail handling with ShowFrom set.
                    currentDevice.MB.Dispose();
                    TreeManager.ShowFrom = true;
                    TreeManager.OnDeviceVersionLoadFail(currentDevice);
                }
                else
                {
                    try
                    {
                        // The old link is disposed before a new connection is set: for RTU by port
                        // number, and for both TCP variants through a socket.
                        currentDevice.MB.Dispose();
                        if (dlgInfo.ModbusType == ModbusType.ModbusRtu)
                        {
                            currentDevice.MB.SetNewRtuConnection(
                                RtuConnectionResolver.CreateRtuConnectionByPortNum(dlgInfo.PortNumber));
                            currentDevice.MB.SetModbusType(ModbusType.ModbusRtu);
                        }
                        else if (dlgInfo.ModbusType == ModbusType.ModbusOnTcp)
                        {
                            TcpConnectionForm form1 = new TcpConnectionForm();
                            form1.SocketConnection(dlgInfo.Ip, dlgInfo.TcpPort, dlgInfo.ReceiveTimeout, false);
                            // Application.DoEvents keeps the UI processing messages while the
                            // socket form connects; a null socket afterwards returns without
                            // loading the version.
                            while (!form1.Complite)
                            {
                                Application.DoEvents();
                            }
                            if (form1.Socket == null)
                            {
                                return;
                            }
                            currentDevice.MB.SetModbusType(ModbusType.ModbusOnTcp);
                            currentDevice.MB.SetNetworkConnection(form1.Socket, dlgInfo.ModbusType);
                        }
                        else
                        {
                            TcpConnectionForm form1 = new TcpConnectionForm();
                            form1.SocketConnection(dlgInfo.Ip, dlgInfo.TcpPort, dlgInfo.ReceiveTimeout, false);
                            while (!form1.Complite)
                            {
                                Application.DoEvents();
                            }
                            if (form1.Socket == null)
                            {
                                return;
                            }
                            // The remaining case is set as plain Modbus TCP, while the dialog's
                            // own ModbusType is still passed to SetNetworkConnection.
                            currentDevice.MB.SetModbusType(ModbusType.ModbusTcp);
                            currentDevice.MB.SetNetworkConnection(form1.Socket, dlgInfo.ModbusType);
                        }

                        // With the link in place, the device number is updated and then the
                        // version and port are loaded. Exceptions from any step in this block are
                        // caught and ignored, so a failed reconnect shows no message.
                        currentDevice.DeviceNumber = dlgInfo.DeviceNumber;
                        currentDevice.LoadVersion(currentDevice);
                        currentDevice.LoadPort(currentDevice);
                    }
                    catch (Exception)
                    {
                    }
                }
            })));

            // Offered only while the RTU connection is open: frees the port of the device's node,
            // disposes the Modbus link and closes the device's forms.
            if (currentDevice.MB.RtuConnection.Opened)
            {
                nodeMenu.Items.Add("Освободить порт", new Bitmap(10, 10), new EventHandler((sender, args) =>
                    Framework.MainWindow.InvokeAction(() =>
                    {
                        TreeNode nd = TreeManager.GetDeviceNode(currentDevice);
                        TreeManager.FreePort(nd);
                        currentDevice.MB.Dispose();
                        FormManager.Close(currentDevice);
                    })));
            }

            try
            {
                // The info item appears only for connected devices of the listed types, and for
                // MR801, MR901 and MR902 only with version 3.0 or more. If reading or converting
                // the version throws, the item is left out.
                if (currentDevice.IsConnect && (currentDevice.DeviceType == "MR761" 
                    || currentDevice.DeviceType == "MR762"
                    || currentDevice.DeviceType == "MR763"
                    || currentDevice.DeviceType == "MR771" 
                    || (currentDevice.DeviceType == "MR801" && Common.VersionConverter(currentDevice.DeviceVersion) >= 3.0)
                    || (currentDevice.DeviceType == "MR901" && Common.VersionConverter(currentDevice.DeviceVersion) >= 3.0)
                    || (currentDevice.DeviceType == "MR902" && Common.VersionConverter(currentDevice.DeviceVersion) >= 3.0)))
                {
                    nodeMenu.Items.Add("Посмотреть информацию об устройстве", new Bitmap(10, 10),
                        new EventHandler((sender, args) => Framework.MainWindow.InvokeAction(() =>
                        {
                            AboutDevice form = new AboutDevice(currentDevice);
                            form.ShowDialog();
                        })));
                }
            }
            catch (Exception)
            {
                //устройству не удалось загрузиться
            }

            // Offered only when the Modbus network connection is enabled.
            if (currentDevice.MB.NetworkEnabled)
            {
                nodeMenu.Items.Add("Отключиться", new Bitmap(10, 10),
                    new EventHandler((sender, args) => Framework.MainWindow.InvokeAction(() =>
                    {
                        // Как при потере связи: узел и меню показывают устройство оффлайн
                        currentDevice.IsConnect = false;
                        TreeManager.DeviceConnectStateChanged(currentDevice);
                        FormManager.Close(currentDevice);
                    })));
            }

            nodeMenu.Items.Add("Сменить подпись устройства", new Bitmap(10, 10), new EventHandler(
                (sender, args) => Framework.MainWindow.InvokeAction(() =>
                {
                    // A new caption is applied only on OK; the node text is then refreshed and the
                    // tree marked changed.
                    ChangeDeviceCaptionForm form = new ChangeDeviceCaptionForm(currentDevice.Caption);
                    if (form.ShowDialog(Framework.MainWindow) == DialogResult.OK)
                    {
                        currentDevice.Caption = form.Caption;
                        TreeNode node = TreeManager.GetDeviceNode(currentDevice);
                        TreeManager.ReplaceText(node, currentDevice);
                        TreeManager.IsTreeChanged = true;
                    }
                })));

            // The text reflects the logging state when the menu is built; the click toggles it,
            // and turning logging off saves the log.
            switchText = currentDevice.MB.Logging ? "Отключить логгирование" : "Включить логгирование";
            item = new ToolStripMenuItem(switchText, null,
                new EventHandler((sender, args) => Framework.MainWindow.InvokeAction(
                    () =>
                    {
                        currentDevice.MB.Logging = !currentDevice.MB.Logging;
                        if (!currentDevice.MB.Logging)
                        {
                            Logger.SaveLog();
                        }
                    })));
            // Checked mirrors the same state, so the item shows a tick while logging is on.
            item.Checked = currentDevice.MB.Logging;
            nodeMenu.Items.Add(item);
        }

            return nodeMenu;
        }

        /// <summary>
        /// Orders objects by their ToString text, putting texts that start with РЗТ ahead of others
        /// and comparing the rest ordinally. For example, x = РЗТ-1 and y = МР give -1, and x = МР
        /// and y = РЗТ-1 give 1.
        /// </summary>
        private class DefCompare : IComparer
        {
            public int Compare(object x, object y)
            {
                if (x.ToString().StartsWith("РЗТ") && x.ToString() == y.ToString()) return 0;
                if (x.ToString().StartsWith("РЗТ") && x.ToString() != y.ToString()) return -1;
                if (y.ToString().StartsWith("РЗТ") && x.ToString() != y.ToString()) return 1;
                return string.CompareOrdinal(x.ToString(), y.ToString());
            }
        }
    }
}

/*
 * Creates and tracks devices: it lists the serial ports, shows the connection dialog, builds a
 * Modbus link over RTU or TCP and creates the requested device type by reflection around that
 * link. The IP, TCP port and timeout from the last dialog are kept in static fields and written to
 * application settings, so the next dialog opens with them. The first dialog in a session reads
 * them from settings instead. Devices are found by walking the TreeView, where a device node
 * carries its Device in Tag, and a device number change refreshes that node's text and the
 * device's form titles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.Runtime.InteropServices;
using SYREDOR.Devices;
using SYREDOR.Forms.DeviceConnectionForm;
using SYREDOR.Framework.Properties;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using SerialServer;
using Unicon.Common.Configuration;

namespace SYREDOR.Framework.BusinessLogic
{
    public class DeviceManager
    {
        /// <summary>
        /// Активное устройство - устройство, дерево для которого отображается на панели TreeView
        /// </summary>
        public static SYREDOR.Devices.Device ActiveDevice
        {
            // Null when no node is active or when the active node's Tag is not a Device.
            get
            {
                Device device = null;
                if (TreeManager.ActiveNode != null)
                {
                    if (TreeManager.ActiveNode.Tag is Device)
                    {
                        device = (TreeManager.ActiveNode.Tag as Device);
                    }
                }
                return device;
            }
        }

        /// <summary>
        /// Port numbers from the last ModbusInit call, e.g. "COM3" becomes 3; null before the first
        /// call, empty after a COMException, and left as it was after any other failure.
        /// </summary>
        public static int[] PortNumbers { get; private set; }

        public static bool ModbusInit()
        {
            bool result = false;
            try
            {
                // With serial sharing on, ports come from the system port names, keeping those
                // that start with COM and parsing the rest as the number: "COM12" gives 12.
                if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.SerialSharing))
                {
                    var portsNames = SerialPort.GetPortNames().Where(s => s.StartsWith("COM"));
                    PortNumbers = portsNames.Select(s => int.Parse(s.Replace("COM", string.Empty))).ToArray();
                }
                else
                {
                    // Otherwise the SerialServer COM object reports the existing ports as a byte
                    // array, so on this path port numbers lie in 0 to 255.
                    var server = new CServerClass();
                    byte[] ports = server.ExistPorts as byte[];
                    PortNumbers = ports.Select(x => (int)x).ToArray();
                }

                result = true;
            }
            catch (COMException)
            {
                // A COMException gives a quiet failure with an empty port list.
                result = false;
                PortNumbers = new int[0];
                return result;
            }
            catch (Exception exception)
            {
                // Any other error shows a warning with the exception text and leaves PortNumbers
                // unchanged.
                MessageBox.Show("SerialServer не установлен. " + exception, "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                result = false;
            }

            return result;
        }

        public static void OnDeviceNumberChanged(object sender, byte oldNumber, byte newNumber)
        {
            // Sender is expected to be the Device. The lookup runs through Invoke so it executes
            // on the tree's UI thread, and the call waits for its result. If the device has no
            // node, nothing is updated.
            TreeNode node = TreeManager.Tree.Invoke(new GetNodeHandler(TreeManager.GetNode),
                new object[] { sender, null }) as TreeNode;
            if (node == null) return;
            node.Text = NodeManager.DeviceNodeText(sender as Device);
            FormManager.UpdateFormTitle(sender as Device);
        }

        /// <summary>
        /// Last connection values used to prefill the dialogs; 502 and 3000 apply only until
        /// settings or a dialog replace them.
        /// </summary>
        private static string _ipAddress = "";
        private static int _portNumber = 502;
        private static int _timeOut = 3000;
        /// <summary>
        /// False until the first dialog has been shown; while it is false, dialogs are prefilled
        /// from saved settings instead of the fields above.
        /// </summary>
        private static bool _isGetInfoConnectionTcp = false;

        /// <summary>
        /// Создает устройство с определенным адресом и номером подключения
        /// </summary>
        public static Device CreateDevice(Type deviceType)
        {
            // The entered IP, port and timeout are remembered and saved even when the dialog is
            // cancelled. A device is created only if OK was pressed; otherwise the result is null.
            DeviceDlgInfo info = ShowDeviceNumberDlg(deviceType);
            _ipAddress = info.Ip;
            _portNumber = info.TcpPort;
            _timeOut = info.ReceiveTimeout;
            SetOldValue(info);
            return info.IsOkPressed ? DeviceManager.CreateDevice(deviceType, info) : null;
        }

        /// <summary>
        /// Созадет устройство МР с определенным адресом и номером подключения
        /// </summary>
        public static Device CreateDeviceMR(Type deviceType, DeviceDlgInfo deviceDlgInfo, Modbus mb)
        {
            // Same bookkeeping as the dialog path, but the connection info and Modbus link come
            // from the caller, so no dialog is shown and the caller's link is used as it is.
            DeviceDlgInfo info = deviceDlgInfo;
            _ipAddress = info.Ip;
            _portNumber = info.TcpPort;
            _timeOut = info.ReceiveTimeout;
            SetOldValue(info);
            return DeviceManager.CreateDevice(deviceType, deviceDlgInfo, mb);
        }

        /// <summary>
        /// deviceType needs a public constructor taking a Modbus; otherwise Activator throws
        /// MissingMethodException, which this overload does not catch.
        /// </summary>
        public static Device CreateDevice(Type deviceType, DeviceDlgInfo deviceDlgInfo, Modbus modbus)
        {
            Cursor.Current = Cursors.WaitCursor;
            var device = (Device)Activator.CreateInstance(deviceType, new object[] { modbus });
            Cursor.Current = Cursors.Default;
            device.DeviceNumber = deviceDlgInfo.DeviceNumber;
            device.DeviceDlgInfo = deviceDlgInfo;
            device.SetStartConnectionState(deviceDlgInfo.IsConnectionMode);
            return device;
        }
        /// <summary>
        /// Создает устройство в соответствии с типом и информацией о подключении
        /// </summary>
        public static Device CreateDevice(Type deviceType, DeviceDlgInfo deviceInfo)
        {
            // In connection mode the link is opened before the device exists, RTU by port number
            // and anything else over TCP; outside connection mode the device gets an unconnected
            // Modbus.
            Device d = null;
            
            try
            {
                Modbus mb = new Modbus();
                if (deviceInfo.IsConnectionMode)
                {
                    if (deviceInfo.ModbusType == ModbusType.ModbusRtu)
                    {
                        mb.SetNewRtuConnection(RtuConnectionResolver.CreateRtuConnectionByPortNum(deviceInfo.PortNumber));
                    }
                    else
                    {
                        TcpConnectionForm frm = new TcpConnectionForm();
                        frm.SocketConnection(deviceInfo.Ip, deviceInfo.TcpPort, deviceInfo.ReceiveTimeout, false);
                        // SocketConnection returns before the attempt finishes, so this loop pumps
                        // window messages with DoEvents until the form sets Complite.
                        while (!frm.Complite)
                        {
                            Application.DoEvents();
                        }
                        if (frm.Socket == null)
                        {
                            // No socket means no connection was made, so no device is created.
                            return null;
                        }
                        mb.SetNetworkConnection(frm.Socket, deviceInfo.ModbusType);
                    }
                }

                Cursor.Current = Cursors.WaitCursor;
                object device = Activator.CreateInstance(deviceType, new object[] { mb });
                Cursor.Current = Cursors.Default;
                d = (Device)device;
                d.DeviceNumber = deviceInfo.DeviceNumber;
                d.DeviceDlgInfo = deviceInfo;
                d.SetStartConnectionState(deviceInfo.IsConnectionMode);
            }
            catch (MissingMethodException)
            {
                // Only a missing Modbus constructor is handled, with a warning and a null result;
                // other exceptions reach the caller.
                MessageBox.Show("Устройство не может быть добавлено,так как в его библиотеке нет нужных методов.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return d;
        }

        private static DeviceDlgInfo ShowDeviceNumberDlg(Type deviceType)
        {
            DeviceDlgInfo deviceDlgInfo = new DeviceDlgInfo();
            List<int> numbers = new List<int>(256);
            byte defaul = 1;
            // Refreshes PortNumbers every time the dialog opens.
            ModbusInit();
            //дефолтным ip адресом считаем адрес, в который идет первое подключение
            //формируем название устройсва
            string nameMethod = string.Empty;
            try
            {
                // A throwaway instance made with the parameterless constructor supplies the
                // dialog's device name if the type implements INodeView. If construction fails or
                // the interface is absent, the name stays empty.
                object inst = Activator.CreateInstance(deviceType);
                nameMethod = (inst as INodeView)?.NodeName;

            }
            catch (Exception)
            {
                // ignored
            }
            deviceDlgInfo.Ip = _ipAddress;
            deviceDlgInfo.TcpPort = _portNumber;
            deviceDlgInfo.ReceiveTimeout = _timeOut;
            if (!_isGetInfoConnectionTcp)
            {
                GetOldValue(deviceDlgInfo);
            }
            
            // The numbers list passed here is empty (256 is only its capacity), and defaul is 1.
            DeviceConnectionForm form = new DeviceConnectionForm(nameMethod, PortNumbers, numbers, true, defaul);
            deviceDlgInfo = form.ShowDialogRes(deviceDlgInfo);
            // Set after the first dialog, so later dialogs start from the static fields rather
            // than settings.
            _isGetInfoConnectionTcp = true;
            return deviceDlgInfo;
        }

        /// <summary>
        /// Создает устройство в соответствии с информацией о подключении
        /// </summary>
        public static Device CreateDevice(DeviceDlgInfo deviceDlgInfo)
        {
            // Creates a plain base Device rather than a specific type, with its link built by
            // CreateModbus.
            Device device = new Device(CreateModbus(deviceDlgInfo)) { DeviceDlgInfo = deviceDlgInfo , DeviceNumber = deviceDlgInfo.DeviceNumber };
            device.SetStartConnectionState(deviceDlgInfo.IsConnectionMode);
            return device;
        }

        /// <summary>
        /// Unlike CreateDevice, this sets ModbusType on the link itself, and on a failed TCP
        /// connection it returns the unconnected Modbus instead of null.
        /// </summary>
        public static Modbus CreateModbus(DeviceDlgInfo deviceDlgInfo)
        {
            Modbus mb = new Modbus();
            if (deviceDlgInfo.IsConnectionMode)
            {
                if (deviceDlgInfo.ModbusType == ModbusType.ModbusRtu)
                {
                    mb.ModbusType = ModbusType.ModbusRtu;
                    mb.SetNewRtuConnection(RtuConnectionResolver.CreateRtuConnectionByPortNum(deviceDlgInfo.PortNumber));
                }
                else
                {
                    // Any non-RTU type other than ModbusTcp is stored as ModbusOnTcp, while
                    // SetNetworkConnection still receives the dialog's original type.
                    mb.ModbusType = deviceDlgInfo.ModbusType == ModbusType.ModbusTcp
                        ? ModbusType.ModbusTcp : ModbusType.ModbusOnTcp;

                    TcpConnectionForm frm = new TcpConnectionForm();
                    frm.SocketConnection(deviceDlgInfo.Ip, deviceDlgInfo.TcpPort, deviceDlgInfo.ReceiveTimeout, false);
                    while (!frm.Complite)
                    {
                        Application.DoEvents();
                    }
                    if (frm.Socket == null)
                    {
                        return mb;
                    }
                    mb.SetNetworkConnection(frm.Socket, deviceDlgInfo.ModbusType);
                        
                }
            }
            return mb;
        }

        /// <summary>
        /// Показывает окно для выбора установки соединения
        /// </summary>
        public static DeviceDlgInfo ShowDeviceNumberDlg()
        {
            // Values are remembered and saved only when OK is pressed, and cancel returns null.
            // CreateDevice(Type) saves them either way.
            DeviceDlgInfo info = new DeviceDlgInfo();
            var numbers = new List<int>(256);
            const byte defaul = 1;
            ModbusInit();
            info.Ip = _ipAddress;
            info.TcpPort = _portNumber;
            info.ReceiveTimeout = _timeOut;
            if (!_isGetInfoConnectionTcp)
            {
                GetOldValue(info);
            }
            DeviceConnectionForm form = new DeviceConnectionForm(PortNumbers, numbers, true, defaul);
            info = form.ShowDialogRes(info);
            _isGetInfoConnectionTcp = true;
            if (info.IsOkPressed)
            {
                _ipAddress = info.Ip;
                _portNumber = info.TcpPort;
                _timeOut = info.ReceiveTimeout;
                SetOldValue(info);
                return info;
            }
            return null;
        }

        private static void SetOldValue(DeviceDlgInfo info)
        {
            // Saves to application settings at once, so the values outlive the session.
            Settings.Default.IpAddres = info.Ip;
            Settings.Default.TcpPort = info.TcpPort;
            Settings.Default.ReceiveTimeout = info.ReceiveTimeout;
            Settings.Default.Save();
        }

        private static void GetOldValue(DeviceDlgInfo info)
        {
            // Reverse of SetOldValue: overwrites the info's IP, port and timeout with the saved
            // settings.
            info.Ip = Settings.Default.IpAddres;
            info.TcpPort = Settings.Default.TcpPort;
            info.ReceiveTimeout = Settings.Default.ReceiveTimeout;
        }

        /// <summary>
        /// Returns all devices under the first top-level node.
        /// </summary>
        public static Device[] GetDevices() => SearchDevices(null);
        /// <summary>
        /// Получение списка всех открытых устройств в программе
        /// </summary>
        public static Device[] SearchDevices(TreeNode root)
        {
            // Depth-first walk: each child's Device comes before the devices below it, and the
            // root's own Tag is not checked. An empty tree gives an empty array, and a null root
            // means the first top-level node.
            ArrayList deviceList = new ArrayList();
            if (TreeManager.Tree.Nodes.Count == 0)
            {
                return new Device[0];
            }
            if (root == null)
            {
                root = TreeManager.Tree.Nodes[0];
            }
            foreach (TreeNode node in root.Nodes)
            {
                if (node.Tag is Device)
                {
                    deviceList.Add(node.Tag as Device);
                }
                if (node.Nodes != null)
                {
                    deviceList.AddRange(SearchDevices(node));
                }
            }
            return (Device[])deviceList.ToArray(typeof(Device));
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Forms.FileSharing;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;

namespace FormsExample
{
    /// <summary>
    /// Opens a form of SYREDOR.Forms on a device reached over Modbus TCP at 127.0.0.1, as a device plug-in would.
    /// Usage: FormsExample.exe port [FileSharing|FileSharingOld]   (FileSharing when omitted)
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The base device as a plug-in hands it to the forms; the file operators need its INodeView.
        /// </summary>
        private class ExampleDevice : Device, INodeView
        {
            public ExampleDevice(Modbus mb) : base(mb) { }
            public Type ClassType => typeof(ExampleDevice);
            public bool ForceShow => false;
            public Image NodeImage => null;
            public string NodeName => "Устройство";
            public INodeView[] ChildNodes => new INodeView[0];
            public bool Deletable => true;
        }

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: FormsExample.exe port [FileSharing|FileSharingOld]");
                return 2;
            }
            Application.EnableVisualStyles();

            // Connected the way the program's DeviceManager does it.
            var connection = new TcpConnectionForm();
            connection.SocketConnection("127.0.0.1", port, 1000, false);
            while (!connection.Complite)
                Application.DoEvents();
            if (connection.Socket == null)
            {
                MessageBox.Show("Нет связи с устройством 127.0.0.1:" + port, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
            var mb = new Modbus();
            mb.SetNetworkConnection(connection.Socket, ModbusType.ModbusTcp);
            var device = new ExampleDevice(mb) { DeviceNumber = 1, IsConnect = true };

            Form form = args.Length > 1 && args[1] == "FileSharingOld" ? new FileSharingOld(device) : (Form)new FileSharing(device);
            Application.Run(form);
            mb.Dispose();
            return 0;
        }
    }
}

using System;
using System.Drawing;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SYREDOR.MBServer
{
    /// <summary>
    /// Окно подключения по TCP: соединяется в фоне, вызывающий ждёт Complite
    /// </summary>
    public class TcpConnectionForm : Form
    {
        public TcpConnectionForm()
        {
            Text = "Подключение";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 60);
            ShowInTaskbar = false;
            Controls.Add(new Label { Name = "_status", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }

        public bool Complite { get; private set; }

        /// <summary>Подключённый сокет или null, если подключиться не удалось</summary>
        public Socket Socket { get; private set; }

        public void SocketConnection(string ip, int port, int timeout, bool reconnect)
        {
            Controls["_status"].Text = string.Format("Подключение к {0}:{1}...", ip, port);
            Show();
            Task.Run(() =>
            {
                for (int attempt = reconnect ? 3 : 1; attempt > 0 && Socket == null; attempt--)
                    Socket = Connect(ip, port, timeout);
            }).ContinueWith(t => BeginInvoke((Action)(() =>
            {
                Close();
                // При переподключении (reconnect) о неудаче сообщает вызывающий
                if (Socket == null && !reconnect)
                    MessageBox.Show(string.Format("Не удалось подключиться к {0}:{1}", ip, port), "Подключение",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Complite = true;
            })));
        }

        private static Socket Connect(string ip, int port, int timeout)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = timeout };
            try
            {
                if (socket.BeginConnect(ip, port, null, null).AsyncWaitHandle.WaitOne(timeout) && socket.Connected)
                    return socket;
            }
            catch (Exception)
            {
            }
            socket.Close();
            return null;
        }
    }
}

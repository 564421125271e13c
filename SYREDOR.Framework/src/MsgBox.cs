/*
 * A list box that logs lines with a timestamp, moving calls from other threads onto the control's
 * thread through the delegates above. AddDevice subscribes to a device's exchange events, so each
 * finished or failed query adds a line when the main window's matching flag is set.
 */
namespace SYREDOR.Framework
{
    internal delegate void AddMsgHandler(string msg);
    internal delegate void InsertMsgHandler(string msg, int pos);
}

namespace SYREDOR.Framework
{
    using System;
    using System.Windows.Forms;
    using SYREDOR.Devices;
    using SYREDOR.Interfaces;
    using SYREDOR.MBServer;
    using Unicon.Common.Connection.Queries;

    /// <summary>
    /// Окно сообщений главного окна: строки обмена с устройствами (успешные и ошибки, по настройкам
    /// главного окна). Строки из других потоков передаются в поток окна через делегаты выше.
    /// </summary>
    public class MsgBox : ListBox
    {
        public void AddMsg(string msg)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues this same method on the control's thread and returns at once,
                // so the line is added later, not before the caller continues.
                this.BeginInvoke(new AddMsgHandler(this.AddMsg), msg);
                return;
            }
            // Add returns the new item's index, and selecting it brings the latest line into view,
            // e.g. "14:05:09 text".
            this.SelectedIndex = this.Items.Add(DateTime.Now.ToString("HH:mm:ss ") + msg);
        }

        public void InsertMsg(string msg, int pos)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new InsertMsgHandler(this.InsertMsg), msg, pos);
                return;
            }
            // Unlike AddMsg this leaves the selection alone, and pos must lie between 0 and
            // Items.Count or Insert throws.
            this.Items.Insert(pos, DateTime.Now.ToString("HH:mm:ss ") + msg);
        }

        /// <summary>
        /// Выводит в окно обмены устройства
        /// </summary>
        public void AddDevice(Device device)
        {
            // The label is built once here, and NodeName is empty when the device is not an
            // INodeView.
            string name = string.Format("№{0} {1}", device.DeviceNumber, (device as INodeView)?.NodeName);
            // Each call adds new handlers, so adding the same device twice logs each exchange
            // twice; ShowOk and ShowFail are read at event time.
            device.MB.OkExchange += (sender, query) =>
            {
                if (Framework.MainWindow.ShowOk)
                {
                    this.AddMsg(name + ": " + query.name + " - выполнено");
                }
            };
            device.MB.FailExchange += (sender, query, err) =>
            {
                if (Framework.MainWindow.ShowFail)
                {
                    this.AddMsg(name + ": " + query.name + " - ошибка: " + err);
                }
            };
        }
    }
}

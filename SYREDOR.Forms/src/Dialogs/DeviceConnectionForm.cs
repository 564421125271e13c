using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.MBServer;

namespace SYREDOR.Forms.DeviceConnectionForm
{
    /// <summary>
    /// Диалог подключения устройства: адрес, режим (с подключением или оффлайн) и канал связи
    /// (COM-порт или TCP). Возвращает выбранное в новом DeviceDlgInfo.
    /// </summary>
    public class DeviceConnectionForm : Form
    {
        private readonly CheckBox _connectCheckBox = new CheckBox { Name = "_connectCheckBox", Text = "Подключиться к устройству", Location = new Point(12, 12), Width = 300 };
        private readonly ComboBox _deviceNumberComboBox = new ComboBox { Name = "_deviceNumberComboBox", Location = new Point(170, 42), Width = 160 };
        private readonly ComboBox _protocolComboBox = new ComboBox { Name = "_protocolComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(170, 72), Width = 160 };
        private readonly ComboBox _portComboBox = new ComboBox { Name = "_portComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(170, 102), Width = 160 };
        private readonly TextBox _ipTextBox = new TextBox { Name = "_ipTextBox", Location = new Point(170, 132), Width = 160 };
        private readonly NumericUpDown _tcpPortUpDown = new NumericUpDown { Name = "_tcpPortUpDown", Minimum = 1, Maximum = 65535, Location = new Point(170, 162), Width = 160 };
        private readonly NumericUpDown _timeoutUpDown = new NumericUpDown { Name = "_timeoutUpDown", Minimum = 100, Maximum = 60000, Increment = 100, Location = new Point(170, 192), Width = 160 };
        private readonly Button _okButton = new Button { Name = "_okButton", Text = "ОК", DialogResult = DialogResult.OK, Location = new Point(170, 230) };
        private readonly Button _cancelButton = new Button { Name = "_cancelButton", Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(255, 230) };
        private readonly int[] _ports;
        private readonly byte _defaultNumber;

        private static readonly ModbusType[] ProtocolTypes = { ModbusType.ModbusRtu, ModbusType.ModbusTcp, ModbusType.ModbusOnTcp };

        /// <param name="ports">Номера имеющихся COM-портов</param>
        /// <param name="numbers">Адреса, предлагаемые в списке (пустой список - все адреса 1..247)</param>
        /// <param name="canBeOffline">Можно ли добавить устройство без подключения</param>
        /// <param name="defaultNumber">Адрес по умолчанию</param>
        public DeviceConnectionForm(int[] ports, List<int> numbers, bool canBeOffline, byte defaultNumber)
            : this(string.Empty, ports, numbers, canBeOffline, defaultNumber)
        {
        }

        public DeviceConnectionForm(string name, int[] ports, List<int> numbers, bool canBeOffline, byte defaultNumber)
        {
            this._ports = ports ?? new int[0];
            this._defaultNumber = defaultNumber;
            this.Text = string.IsNullOrEmpty(name) ? "Подключение устройства" : "Подключение устройства " + name;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = this.MinimizeBox = this.ShowInTaskbar = false;
            this.ClientSize = new Size(345, 268);
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;

            this._connectCheckBox.Enabled = canBeOffline;
            this._deviceNumberComboBox.Items.AddRange((numbers.Count != 0 ? numbers : Enumerable.Range(1, 247)).Cast<object>().ToArray());
            this._protocolComboBox.Items.AddRange(new object[] { "Modbus RTU (COM-порт)", "Modbus TCP", "Modbus RTU поверх TCP" });
            this._portComboBox.Items.AddRange(this._ports.Select(p => (object)("COM" + p)).ToArray());
            this._connectCheckBox.CheckedChanged += (s, e) => this.UpdateEnabled();
            this._protocolComboBox.SelectedIndexChanged += (s, e) => this.UpdateEnabled();

            this.Controls.AddRange(new Control[]
            {
                this._connectCheckBox, this._deviceNumberComboBox, this._protocolComboBox, this._portComboBox,
                this._ipTextBox, this._tcpPortUpDown, this._timeoutUpDown, this._okButton, this._cancelButton,
                new Label { Text = "Адрес устройства", Location = new Point(12, 45), AutoSize = true },
                new Label { Text = "Протокол", Location = new Point(12, 75), AutoSize = true },
                new Label { Text = "COM-порт", Location = new Point(12, 105), AutoSize = true },
                new Label { Text = "IP-адрес", Location = new Point(12, 135), AutoSize = true },
                new Label { Text = "TCP-порт", Location = new Point(12, 165), AutoSize = true },
                new Label { Text = "Таймаут ответа, мс", Location = new Point(12, 195), AutoSize = true }
            });
        }

        private void UpdateEnabled()
        {
            bool connect = this._connectCheckBox.Checked;
            bool rtu = this._protocolComboBox.SelectedIndex <= 0;
            this._protocolComboBox.Enabled = connect;
            this._portComboBox.Enabled = connect && rtu;
            this._ipTextBox.Enabled = this._tcpPortUpDown.Enabled = this._timeoutUpDown.Enabled = connect && !rtu;
        }

        /// <summary>
        /// Показывает диалог с настройками info и возвращает новые настройки; IsOkPressed говорит, нажато ли ОК.
        /// </summary>
        public DeviceDlgInfo ShowDialogRes(DeviceDlgInfo info)
        {
            this._connectCheckBox.Checked = info.IsConnectionMode;
            this._deviceNumberComboBox.Text = (info.DeviceNumber != 0 ? info.DeviceNumber : this._defaultNumber).ToString();
            this._protocolComboBox.SelectedIndex = Math.Max(0, Array.IndexOf(ProtocolTypes, info.ModbusType));
            int portIndex = Array.IndexOf(this._ports, info.PortNumber);
            this._portComboBox.SelectedIndex = portIndex >= 0 ? portIndex : (this._ports.Length != 0 ? 0 : -1);
            this._ipTextBox.Text = info.Ip;
            this._tcpPortUpDown.Value = Math.Max(this._tcpPortUpDown.Minimum, Math.Min(this._tcpPortUpDown.Maximum, info.TcpPort));
            this._timeoutUpDown.Value = Math.Max(this._timeoutUpDown.Minimum, Math.Min(this._timeoutUpDown.Maximum, info.ReceiveTimeout));
            this.UpdateEnabled();

            bool ok = this.ShowDialog() == DialogResult.OK;
            byte number;
            return new DeviceDlgInfo
            {
                IsOkPressed = ok,
                IsConnectionMode = this._connectCheckBox.Checked,
                DeviceNumber = byte.TryParse(this._deviceNumberComboBox.Text, out number) ? number : this._defaultNumber,
                ModbusType = ProtocolTypes[Math.Max(0, this._protocolComboBox.SelectedIndex)],
                PortNumber = this._portComboBox.SelectedIndex >= 0 ? this._ports[this._portComboBox.SelectedIndex] : info.PortNumber,
                Ip = this._ipTextBox.Text.Trim(),
                TcpPort = (int)this._tcpPortUpDown.Value,
                ReceiveTimeout = (int)this._timeoutUpDown.Value
            };
        }

        public DeviceDlgInfo ShowDialog(DeviceDlgInfo info)
        {
            return this.ShowDialogRes(info);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Interfaces;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Выбор типа (названия), версии и исполнения устройства, добавляемого без подключения.
    /// Пока не нажато ОК, DeviceName, DeviceVersion и DeviceConfig равны null.
    /// </summary>
    public class ChoiseDeviceNameAndType : Form
    {
        private readonly ComboBox _nameComboBox = new ComboBox { Name = "_nameComboBox", Location = new Point(120, 12), Width = 180 };
        private readonly ComboBox _versionComboBox = new ComboBox { Name = "_versionComboBox", Location = new Point(120, 42), Width = 180 };
        private readonly TextBox _configTextBox = new TextBox { Name = "_configTextBox", Location = new Point(120, 72), Width = 180 };
        private readonly CheckBox _arcCheckBox = new CheckBox { Name = "_arcCheckBox", Text = "Датчик дуги", Location = new Point(120, 100), Width = 180 };
        private readonly Button _okButton = new Button { Name = "_okButton", Text = "ОК", DialogResult = DialogResult.OK, Location = new Point(144, 134) };
        private readonly Button _cancelButton = new Button { Name = "_cancelButton", Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(225, 134) };

        /// <param name="deviceType">Тип модуля устройства: его версии предлагаются в списке</param>
        /// <param name="name">Название устройства</param>
        public ChoiseDeviceNameAndType(Type deviceType, string name)
        {
            this.Text = "Устройство без подключения";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = this.MinimizeBox = this.ShowInTaskbar = false;
            this.ClientSize = new Size(312, 168);
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;

            object device = null;
            try
            {
                device = Activator.CreateInstance(deviceType);
            }
            catch (Exception)
            {
                // тип без конструктора по умолчанию: списки остаются пустыми
            }
            string nodeName = (device as INodeView)?.NodeName;
            if (!string.IsNullOrEmpty(name))
            {
                this._nameComboBox.Items.Add(name);
            }
            if (!string.IsNullOrEmpty(nodeName) && nodeName != name)
            {
                this._nameComboBox.Items.Add(nodeName);
            }
            this._nameComboBox.Text = string.IsNullOrEmpty(name) ? nodeName : name;
            List<string> versions = (device as IDeviceVersion)?.Versions ?? new List<string>();
            this._versionComboBox.Items.AddRange(versions.ToArray());
            if (versions.Count != 0)
            {
                this._versionComboBox.SelectedIndex = 0;
            }
            this._okButton.Click += (s, e) =>
            {
                this.DeviceName = this._nameComboBox.Text.Trim();
                this.DeviceVersion = this._versionComboBox.Text.Trim();
                this.DeviceConfig = this._configTextBox.Text.Trim();
                this.ArcSensor = this._arcCheckBox.Checked;
            };

            this.Controls.AddRange(new Control[]
            {
                new Label { Text = "Устройство", Location = new Point(12, 15), AutoSize = true },
                new Label { Text = "Версия", Location = new Point(12, 45), AutoSize = true },
                new Label { Text = "Исполнение", Location = new Point(12, 75), AutoSize = true },
                this._nameComboBox, this._versionComboBox, this._configTextBox, this._arcCheckBox,
                this._okButton, this._cancelButton
            });
        }

        public string DeviceName { get; private set; }

        public string DeviceVersion { get; private set; }

        public string DeviceConfig { get; private set; }

        public bool ArcSensor { get; private set; }
    }
}

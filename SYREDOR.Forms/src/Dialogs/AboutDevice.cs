using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Devices;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Сведения об устройстве: тип, версия, исполнение, адрес и порт подключения.
    /// </summary>
    public class AboutDevice : Form
    {
        public AboutDevice(Device device)
        {
            this.Text = "Информация об устройстве";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = this.MinimizeBox = this.ShowInTaskbar = false;
            this.ClientSize = new Size(304, 170);
            Button okButton = new Button { Name = "_okButton", Text = "ОК", DialogResult = DialogResult.OK, Location = new Point(217, 136) };
            this.AcceptButton = this.CancelButton = okButton;
            this.Controls.Add(new Label
            {
                Name = "_infoLabel",
                Location = new Point(12, 12),
                Size = new Size(280, 116),
                Text = "Устройство: " + device.DeviceType +
                       "\nВерсия: " + device.DeviceVersion +
                       "\nИсполнение: " + device.DevicePlant +
                       "\nДатчик дуги: " + (device.Info.ArcSensor ? "есть" : "нет") +
                       "\nАдрес: " + device.DeviceNumber +
                       "\nПорт подключения: " + device.Info.ConnectionPort
            });
            this.Controls.Add(okButton);
        }
    }
}

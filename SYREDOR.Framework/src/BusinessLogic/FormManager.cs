using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Interfaces;

namespace SYREDOR.Framework.BusinessLogic
{
    public partial class FormManager
    {
        /// <summary>
        /// Заголовок окна устройства: "Форма - №n Устройство [подпись]"
        /// </summary>
        public static string CreateDeviceFormTitle(Device device, Form form)
        {
            string caption = string.IsNullOrEmpty(device.Caption) ? string.Empty : " [" + device.Caption + "]";
            return string.Format("{0} - №{1} {2}{3}", (form as IFormView)?.NodeName ?? form.Text, device.DeviceNumber,
                (device as INodeView)?.NodeName, caption);
        }
    }
}

using SYREDOR.Devices;
using SYREDOR.Interfaces;

namespace SYREDOR.Framework.BusinessLogic
{
    public partial class NodeManager
    {
        /// <summary>
        /// Текст узла устройства: "№n Устройство [подпись] (версия)", как его пишет TreeManager.ReplaceText
        /// </summary>
        public static string DeviceNodeText(Device device)
        {
            string caption = string.IsNullOrEmpty(device.Caption) ? string.Empty : " [" + device.Caption + "]";
            string version = string.IsNullOrEmpty(device.DeviceVersion) ? string.Empty : " (" + device.DeviceVersion + ")";
            return string.Format("№{0} {1}{2}{3}", device.DeviceNumber, (device as INodeView)?.NodeName, caption, version);
        }
    }
}

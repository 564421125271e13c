/*
 * Holds the settings chosen in a device connection dialog: whether it connects or handles a
 * request, which device, which serial port or IP address and TCP port, the Modbus variant, a
 * receive timeout and whether OK was pressed. ToXml writes each setting as a child element of a
 * "DeviceDlgInfo" element, and FromXml reads the same element names back. Settings whose elements
 * are absent keep the value they had, so a newly constructed instance falls back to its
 * constructor defaults.
 */
using System;
using System.Xml;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;

namespace SYREDOR.Devices
{
    /// <summary>
    /// Marked [Serializable] for binary serialization, but INodeSerializable also gives it its own
    /// XML form; a new property must be added to both ToXml and FromXml, or it is lost on an XML
    /// round trip.
    /// </summary>
    [Serializable]
    public class DeviceDlgInfo : INodeSerializable
    {
        #region Fields

        /// <summary>
        /// true = режим подключения, false = режим обработки запроса
        /// </summary>
        public bool IsConnectionMode { get; set; }

        /// <summary>
        /// Номер устройства, к которому подключаемся
        /// </summary>
        public byte DeviceNumber { get; set; }

        /// <summary>
        /// COM-порт
        /// </summary>
        public int PortNumber { get; set; }

        /// <summary>
        /// Было ли нажато ОК
        /// </summary>
        public bool IsOkPressed { get; set; }

        /// <summary>
        /// Written by its enum name and read back with Enum.Parse, so renaming a member makes saved
        /// XML that uses the old name fail to load.
        /// </summary>
        public ModbusType ModbusType { get; set; }

        /// <summary>
        /// IP адрес
        /// </summary>
        public string Ip { get; set; }

        /// <summary>
        /// Порт для соединения
        /// </summary>
        public int TcpPort { get; set; }

        public int ReceiveTimeout { get; set; }

        #endregion [Fields]

        #region [Ctor's]

        /// <summary>
        /// These defaults are what FromXml leaves in place for any element missing from the XML.
        /// </summary>
        public DeviceDlgInfo()
        {
            IsConnectionMode = true;
            DeviceNumber = 0;
            PortNumber = 0;
            IsOkPressed = false;
            ModbusType = ModbusType.ModbusRtu;
            Ip = string.Empty;
            // 502 is the registered Modbus TCP port.
            TcpPort = 502;
            this.ReceiveTimeout = 3000;
        }

        #endregion [Ctor's]

        #region [INodeSerializable Members]

        /// <summary>Своя сериализация значимых полей</summary>
        public XmlElement ToXml(XmlDocument doc)
        {
            // Each child element name here must match a case label in FromXml; a name that differs
            // is skipped there without error.
            XmlElement element = doc.CreateElement("DeviceDlgInfo");

            XmlElement _IsConnectionMode = doc.CreateElement("IsConnectionMode");
            // bool.ToString gives "True" or "False", which Convert.ToBoolean accepts when reading
            // back.
            _IsConnectionMode.InnerText = IsConnectionMode.ToString();
            element.AppendChild(_IsConnectionMode);

            XmlElement _DeviceNumber = doc.CreateElement("DeviceNumber");
            _DeviceNumber.InnerText = DeviceNumber.ToString();
            element.AppendChild(_DeviceNumber);

            XmlElement _PortNumber = doc.CreateElement("PortNumber");
            _PortNumber.InnerText = PortNumber.ToString();
            element.AppendChild(_PortNumber);

            var isOkPressed = doc.CreateElement("IsOkPressed");
            isOkPressed.InnerText = IsOkPressed.ToString();
            element.AppendChild(isOkPressed);

            var modbusType = doc.CreateElement("ModbusType");
            modbusType.InnerText = ModbusType.ToString();
            element.AppendChild(modbusType);

            // The element is named "IP", not "Ip", and FromXml matches on "IP".
            var ip = doc.CreateElement("IP");
            ip.InnerText = Ip;
            element.AppendChild(ip);

            var tcpPort = doc.CreateElement("TcpPort");
            tcpPort.InnerText = TcpPort.ToString();
            element.AppendChild(tcpPort);

            var receiveTimeout = doc.CreateElement("ReceiveTimeout");
            receiveTimeout.InnerText = ReceiveTimeout.ToString();
            element.AppendChild(receiveTimeout);

            return element;
        }

        /// <summary>Своя десериализация значимых полей</summary>
        public void FromXml(XmlElement element)
        {
            // Child order does not matter; unknown element names are ignored, and if a name
            // appears twice the later value wins.
            foreach (XmlElement xElement in element.ChildNodes)
            {
                switch (xElement.Name)
                {
                    case "IsConnectionMode":
                        IsConnectionMode = Convert.ToBoolean(xElement.InnerText); break;
                    case "DeviceNumber":
                        // Convert.ToByte throws OverflowException for values above 255, such as
                        // "300".
                        DeviceNumber = Convert.ToByte(xElement.InnerText); break;
                    case "PortNumber":
                        PortNumber = Convert.ToInt32(xElement.InnerText); break;
                    case "IsOkPressed":
                        IsOkPressed = Convert.ToBoolean(xElement.InnerText);
                        break;
                    case "ModbusType":
                        // Enum.Parse is case-sensitive here and throws ArgumentException for a
                        // name that is not a member of ModbusType.
                        ModbusType = (ModbusType)Enum.Parse(typeof(ModbusType), xElement.InnerText);
                        break;
                    case "IP":
                        Ip = xElement.InnerText;
                        break;
                    case "TcpPort":
                        TcpPort = Convert.ToInt32(xElement.InnerText);
                        break;
                    case "ReceiveTimeout":
                        ReceiveTimeout = Convert.ToInt32(xElement.InnerText);
                        break;
                }
            }
        }

        #endregion [INodeSerializable Members]
    }//class DeviceDlgInfo
}//namespace SYREDOR.Devices

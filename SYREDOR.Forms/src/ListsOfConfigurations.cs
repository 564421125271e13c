using System.Collections.Generic;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Списки конфигурации устройства: подписи сигналов, тип и версия.
    /// </summary>
    public class ListsOfConfigurations
    {
        public ListsOfConfigurations(string deviceType)
        {
            this.DeviceType = deviceType;
            this.SignalsList = new SignalsListData();
        }

        public string DeviceType { get; private set; }

        public SignalsListData SignalsList { get; private set; }

        public double Version { get; set; }

        /// <summary>
        /// Подписи сигналов и их число.
        /// </summary>
        public class SignalsListData
        {
            public List<string> MessagesList { get; set; }

            public int Count { get; set; }
        }
    }
}

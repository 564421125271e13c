using Unicon.Common.Connection.Queries;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Осциллограф МПЗ-02pro. Устройство передаёт ему каждый завершённый обмен первым. Файлы
    /// МПЗ-02pro не называют ни памяти осциллограмм, ни её запросов, поэтому своих запросов у него
    /// нет, и обмены устройства он пропускает.
    /// </summary>
    public class Oscilloscope
    {
        private readonly MPZ02 _device;

        public Oscilloscope(MPZ02 device)
        {
            this._device = device;
        }

        public void Initialize()
        {
        }

        public void OnMbCompleteExchange(object sender, Query query)
        {
        }
    }
}

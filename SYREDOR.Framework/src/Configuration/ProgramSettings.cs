using System;

namespace SYREDOR.Framework.Configuration
{
    /// <summary>
    /// Настройки программы, сохраняемые при выходе
    /// </summary>
    public class ProgramSettings
    {
        /// <summary>
        /// Показывать успешные обмены в окне сообщений
        /// </summary>
        public bool OkExchange { get; set; }

        /// <summary>
        /// Показывать ошибки обмена в окне сообщений
        /// </summary>
        public bool FailExchange { get; set; }

        public bool Autosave { get; set; }

        /// <summary>
        /// Загружать уставки при открытии формы устройства
        /// </summary>
        public bool AutoloadSetpoints { get; set; }

        public bool UpdateWeb { get; set; }

        /// <summary>
        /// Время последней проверки версии
        /// </summary>
        public DateTime LastVersion { get; set; }

        /// <summary>
        /// Запись подписей сигналов
        /// </summary>
        public bool WriteForSignatures { get; set; }
    }
}

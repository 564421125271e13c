namespace SYREDOR.Forms
{
    /// <summary>
    /// Тиа сообщения
    /// </summary>
    public enum Message
    {
        /// <summary>
        /// Сообщение от меню программирования
        /// </summary>
        Programming,
        /// <summary>
        /// Сообщение от меню журнала
        /// </summary>
        Journal,
        /// <summary>
        /// Сообщение от меню осцилогралмм
        /// </summary>
        Osc,
        /// <summary>
        /// Сообщение от Tcp сервера
        /// </summary>
        Tcp
    }
}

using System.Collections;

namespace SYREDOR.Interfaces
{
    /// <summary>
    /// Обработчик успешного чтения
    /// </summary>
    /// <param name="sender"> Объект, создавший событие </param>
    public delegate void LoadHandler(object sender);

    /// <summary>
    /// Обработчик увеличения количества занятых блоков
    /// </summary>
    public delegate void LoadCounter();

    /// <summary>
    /// Устройство, имеющее свойства, которые нужно сохранить в ЖС
    /// </summary>
    public interface IDeviceLog
    {
        /// <summary>
        /// Вызывается при удачной загрузке свойств из устройства
        /// </summary>
        event LoadHandler PropertiesLoadOk;
        /// <summary>
        /// Вызывается при неудачной загрузке свойств из устройства
        /// </summary>
        event LoadHandler PropertiesLoadFail;
        /// <summary>
        /// Тип-значение, сохраняемое в ЖС
        /// </summary>
        Hashtable LogHash { get; }
        /// <summary>
        /// Загрузка свойств из устройства
        /// </summary>
        void LoadProperties();
        /// <summary>
        /// Сохранение свойств в устройство
        /// </summary>
        void SaveProperties();
    }
}

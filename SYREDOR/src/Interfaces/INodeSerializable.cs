using System.Xml;

namespace SYREDOR.Interfaces
{
    /// <summary>
    /// Объект, сериализуемый в XML
    /// </summary>
    public interface INodeSerializable
    {
        /// <summary>
        /// Сериализация в XML-документ
        /// </summary>
        /// <param name="doc"> XML-документ </param>
        XmlElement ToXml(XmlDocument doc);
        /// <summary>
        /// Десериализация из XML-узла
        /// </summary>
        /// <param name="element"> XML-узел </param>
        void FromXml(XmlElement element);
    }
}

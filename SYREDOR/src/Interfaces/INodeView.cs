using System;
using System.Drawing;

namespace SYREDOR.Interfaces
{
    /// <summary>
    /// Объект, отображаемый в дерев
    /// </summary>
    public interface INodeView
    {
        /// <summary>
        /// Класс
        /// </summary>
        Type ClassType { get; }
        /// <summary>
        /// Принудительное отображение в дереве
        /// </summary>
        bool ForceShow { get; }
        /// <summary>
        /// Изображение, ассоциированное с узлом
        /// </summary>
        Image NodeImage { get; }
        /// <summary>
        /// Название, отображающееся в дереве
        /// </summary>
        string NodeName { get; }
        /// <summary>
        /// Дочерние узлы
        /// </summary>
        INodeView[] ChildNodes { get; }
        /// <summary>
        /// Возможность удаления
        /// </summary>
        bool Deletable { get; }
    }
}

using System;
using System.ComponentModel;

namespace SYREDOR.Interfaces
{
    /// <summary>
    /// Устройство, имеющее стандартную форму управления
    /// </summary>
    public interface IFormView : INodeView
    {
        /// <summary>
        /// Тип формы управления устройством
        /// </summary>
        [Browsable(false)]
        Type FormDevice { get; }
        /// <summary>
        /// Возможность нескольких открытых форм управления устройством
        /// </summary>
        bool Multishow { get; }
    }
}

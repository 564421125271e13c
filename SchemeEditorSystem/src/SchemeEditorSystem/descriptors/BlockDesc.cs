using System.Collections.Generic;
using System.Linq;

namespace SchemeEditorSystem.descriptors
{
    /// <summary>
    /// Описание вывода логического элемента: имя, номер строки на элементе (с 1), форма и сторона.
    /// </summary>
    public class PinDesc
    {
        public string PinName;
        public int Position;
        public PinType PinType;
        public PinOrientation Orientation;

        public PinDesc(string name, PinType type, PinOrientation orientation, int position)
        {
            PinName = name;
            PinType = type;
            Orientation = orientation;
            Position = position;
        }

        public PinDesc(PinDesc source) : this(source.PinName, source.PinType, source.Orientation, source.Position)
        {
        }
    }

    /// <summary>
    /// Описание логического элемента: то, что перетаскивается из библиотеки на схему, что правят
    /// окна свойств и что сохраняется в файл схемы. Поля открыты, потому что к позиции
    /// обращаются по ссылке (BlockPreView).
    /// </summary>
    public class BlockDesc
    {
        public int posX;
        public int posY;
        /// <summary>
        /// Группа библиотеки; "Разъёмы" - входы, выходы и журналы, они рисуются стрелками.
        /// </summary>
        public string group;
        /// <summary>
        /// Тип элемента, он же метка в XML для компилятора ("&amp;", "in", "T", ...).
        /// </summary>
        public string TypeElem;
        public string name;
        public string description;
        /// <summary>
        /// Ключ окна свойств в PropertiesManager.
        /// </summary>
        public string propType;
        public Dictionary<string, string> userData = new Dictionary<string, string>();
        public List<PinDesc> listPinDesc = new List<PinDesc>();

        public BlockDesc()
        {
        }

        /// <summary>
        /// Копия со своими выводами и своим словарём userData.
        /// </summary>
        public BlockDesc(BlockDesc source)
        {
            posX = source.posX;
            posY = source.posY;
            group = source.group;
            TypeElem = source.TypeElem;
            name = source.name;
            description = source.description;
            propType = source.propType;
            userData = new Dictionary<string, string>(source.userData);
            listPinDesc = source.listPinDesc.Select(p => new PinDesc(p)).ToList();
        }

        public void AddPin(string pinName, PinType type, PinOrientation orientation, int position)
        {
            listPinDesc.Add(new PinDesc(pinName, type, orientation, position));
        }

        /// <summary>
        /// Элемент можно поставить на схему, если у него есть тип и на одной стороне нет двух
        /// выводов с одним номером строки.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(TypeElem) || listPinDesc == null || userData == null) return false;
            return listPinDesc.GroupBy(p => new { p.Orientation, p.Position }).All(g => g.Count() == 1);
        }
    }
}

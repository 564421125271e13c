using System.Collections.Generic;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.LineS;

namespace SchemeEditorSystem.BlockS
{
    /// <summary>
    /// Вывод элемента. Это тоже узел линии: линия, проведённая в точку вывода, подключается к нему
    /// (Analyzer), и вывод входит в граф линии, поэтому при сдвиге элемента линия тянется за ним.
    /// Точка вывода - внешний конец его черты: слева X элемента, справа X элемента плюс ширина и
    /// два шага сетки; по Y - строка Position, считая от верха элемента.
    /// </summary>
    public class Pin : LnkPoint
    {
        public PinOrientation Orientation { get; set; }
        public PinType PinType { get; set; }
        public string PinName { get; set; }
        public int Position { get; set; }
        /// <summary>
        /// Вывод уже сдвинут вместе с элементом в этом перемещении (сбрасывает
        /// BlockManager.RefreshPinMoved); линия его тогда не двигает.
        /// </summary>
        public bool Moved { get; set; }

        public Pin(PinDesc desc, int x, int y, int allign, float scale)
            : base(x, y + allign * (desc.Position + 1), allign, scale)
        {
            Orientation = desc.Orientation;
            PinType = desc.PinType;
            PinName = desc.PinName ?? string.Empty;
            Position = desc.Position;
            AddingPoint = false;
        }

        public override void Move(int dx, int dy, int sizeX, int sizeY)
        {
            base.Move(dx, dy, sizeX, sizeY);
            Moved = true;
        }

        /// <summary>
        /// Отключает вывод от линий: в каждой линии, куда он входит, его место занимает простой
        /// узел с теми же связями, так что линия остаётся на месте.
        /// </summary>
        public void Release(List<Connection> connections)
        {
            foreach (var con in connections)
            {
                int index = con.LnkPointList.IndexOf(this);
                if (index < 0) continue;
                var dot = new LnkPoint(X, Y, _allign, Scale) { LastPoint = LastPoint, Selected = Selected };
                foreach (var near in NearDotsList)
                {
                    near.NearDotsList.Remove(this);
                    near.AddNearDot(dot);
                    dot.AddNearDot(near);
                }
                con.LnkPointList[index] = dot;
            }
            NearDotsList.Clear();
            LastPoint = false;
        }
    }
}

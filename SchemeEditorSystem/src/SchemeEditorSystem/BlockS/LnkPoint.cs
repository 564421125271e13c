using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace SchemeEditorSystem.BlockS
{
    /// <summary>
    /// Узел линии связи. Линия - граф таких узлов, связанных через NearDotsList (связь всегда
    /// двусторонняя). Обходы графа идут от одного узла и отмечают пройденные флагом, который перед
    /// обходом сбрасывается через ResetProsessed у всех узлов линии. Координаты - в единицах листа,
    /// узел, созданный по координатам, ставится на ближайший узел сетки.
    /// </summary>
    public class LnkPoint
    {
        protected int _allign;
        private bool _processed;

        public int X { get; set; }
        public int Y { get; set; }
        public float Scale { get; set; }
        /// <summary>
        /// Узел, от которого линия обходит свой граф (конец линии).
        /// </summary>
        public bool LastPoint { get; set; }
        /// <summary>
        /// Узел поставлен пользователем (а не добавлен как излом или ответвление).
        /// </summary>
        public bool AddingPoint { get; set; }
        public bool Selected { get; set; }
        /// <summary>
        /// Узел уже проверен Connection.CorrectPointsOfLine.
        /// </summary>
        public bool IsCorrect { get; set; }
        public List<LnkPoint> NearDotsList { get; } = new List<LnkPoint>();

        public LnkPoint(int x, int y, int allign, float scale)
        {
            _allign = allign;
            Scale = scale;
            X = ToGrid(x);
            Y = ToGrid(y);
        }

        protected int ToGrid(int value)
        {
            if (_allign == 0) return value;
            return (int)(_allign * Math.Round(value / (double)_allign));
        }

        public LnkPoint CreateNearDot(int x, int y)
        {
            var dot = new LnkPoint(x, y, _allign, Scale);
            AddNearDot(dot);
            dot.AddNearDot(this);
            return dot;
        }

        public void AddNearDot(LnkPoint point)
        {
            if (point != this && !NearDotsList.Contains(point)) NearDotsList.Add(point);
        }

        public void ResetProsessed()
        {
            _processed = false;
        }

        public void SetPosition(int x, int y)
        {
            X = x;
            Y = y;
        }

        #region Обход графа

        /// <summary>
        /// Обходит граф от этого узла, вызывая action для каждого отрезка (узел, сосед) один раз.
        /// Возвращает true, как только action вернул true.
        /// </summary>
        private bool Walk(Func<LnkPoint, LnkPoint, bool> action)
        {
            _processed = true;
            foreach (var near in NearDotsList.ToArray())
            {
                if (near._processed) continue;
                if (action(this, near)) return true;
                if (near.Walk(action)) return true;
            }
            return false;
        }

        private static bool IsNear(LnkPoint a, LnkPoint b, int x, int y, double tolerance)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double len = dx * dx + dy * dy;
            double t = len == 0 ? 0 : ((x - a.X) * dx + (y - a.Y) * dy) / len;
            t = Math.Max(0, Math.Min(1, t));
            double px = a.X + t * dx - x;
            double py = a.Y + t * dy - y;
            return Math.Sqrt(px * px + py * py) <= tolerance;
        }

        /// <summary>
        /// Точка лежит строго внутри отрезка a-b.
        /// </summary>
        private static bool IsInside(LnkPoint a, LnkPoint b, int x, int y)
        {
            if ((long)(b.X - a.X) * (y - a.Y) != (long)(b.Y - a.Y) * (x - a.X)) return false;
            if (x == a.X && y == a.Y || x == b.X && y == b.Y) return false;
            return x >= Math.Min(a.X, b.X) && x <= Math.Max(a.X, b.X) && y >= Math.Min(a.Y, b.Y) && y <= Math.Max(a.Y, b.Y);
        }

        public bool IsOnSegment(int x, int y)
        {
            return Walk((a, b) => IsNear(a, b, x, y, _allign / 2.0));
        }

        public bool IsOnPoint(int x, int y)
        {
            return Math.Abs(X - x) <= _allign / 2.0 && Math.Abs(Y - y) <= _allign / 2.0;
        }

        /// <summary>
        /// Выделяет оба конца отрезка, на который попала точка.
        /// </summary>
        public bool SelSegment(int x, int y)
        {
            return Walk((a, b) =>
            {
                if (!IsNear(a, b, x, y, _allign / 2.0)) return false;
                a.Selected = true;
                b.Selected = true;
                return true;
            });
        }

        /// <summary>
        /// Забирает все связи совпадающего с ним узла другой линии; тот узел остаётся без связей.
        /// </summary>
        public void UnionOverlapPoints(LnkPoint point)
        {
            if (point == this) return;
            foreach (var near in point.NearDotsList.ToArray())
            {
                near.NearDotsList.Remove(point);
                if (near == this) continue;
                near.AddNearDot(this);
                AddNearDot(near);
            }
            point.NearDotsList.Clear();
        }

        /// <summary>
        /// Если узел другой линии лежит внутри отрезка этого графа, он вставляется в этот отрезок.
        /// </summary>
        public bool UnionLineIfPossible(LnkPoint point)
        {
            return Walk((a, b) =>
            {
                if (b == point || a == point || !IsInside(a, b, point.X, point.Y)) return false;
                a.NearDotsList.Remove(b);
                b.NearDotsList.Remove(a);
                a.AddNearDot(point);
                point.AddNearDot(a);
                b.AddNearDot(point);
                point.AddNearDot(b);
                return true;
            });
        }

        /// <summary>
        /// Собирает весь граф в список (узлы, уже бывшие в списке, не повторяются).
        /// </summary>
        public void AddToList(List<LnkPoint> list)
        {
            if (list.Contains(this)) return;
            list.Add(this);
            foreach (var near in NearDotsList)
            {
                near.AddToList(list);
            }
        }

        /// <summary>
        /// То же, что AddToList, но со сбросом флага обхода у каждого собранного узла: так
        /// собирают только что прочитанный граф.
        /// </summary>
        public void AddToListNegative(List<LnkPoint> list)
        {
            if (list.Contains(this)) return;
            _processed = false;
            list.Add(this);
            foreach (var near in NearDotsList)
            {
                near.AddToListNegative(list);
            }
        }

        #endregion

        #region Перемещение и выделение

        public void CheckOutOfRangePoint(int dx, int dy, int sizeX, int sizeY, out bool inRange)
        {
            int x = X + ToGrid(dx);
            int y = Y + ToGrid(dy);
            inRange = x >= 0 && y >= 0 && x <= sizeX && y <= sizeY;
        }

        public virtual void Move(int dx, int dy, int sizeX, int sizeY)
        {
            X += ToGrid(dx);
            Y += ToGrid(dy);
        }

        public bool IsInArea(int left, int top, int right, int bottom)
        {
            return X >= left && X <= right && Y >= top && Y <= bottom;
        }

        #endregion

        #region Отрисовка

        private void DrawSegment(Graphics g, Pen pen, LnkPoint a, LnkPoint b, int dxA, int dyA, int dxB, int dyB)
        {
            g.DrawLine(pen, (a.X + dxA) * Scale, (a.Y + dyA) * Scale, (b.X + dxB) * Scale, (b.Y + dyB) * Scale);
        }

        private void DrawNode(Graphics g, Brush brush, LnkPoint p, int dx, int dy)
        {
            // Точка ветвления (больше двух связей) рисуется кружком.
            if (p.NearDotsList.Count <= 2) return;
            float r = 0.3f * _allign * Scale;
            g.FillEllipse(brush, (p.X + dx) * Scale - r, (p.Y + dy) * Scale - r, 2 * r, 2 * r);
        }

        public void Draw(Graphics g, bool error)
        {
            Color normal = error ? Color.Red : Color.Black;
            DrawNode(g, new SolidBrush(normal), this, 0, 0);
            Walk((a, b) =>
            {
                Color color = a.Selected && b.Selected ? Color.Blue : normal;
                DrawSegment(g, new Pen(color, Scale), a, b, 0, 0, 0, 0);
                DrawNode(g, new SolidBrush(normal), b, 0, 0);
                return false;
            });
        }

        /// <summary>
        /// Режим отладки: линия с ненулевым значением зелёная, с нулевым - синяя, значение
        /// подписано у узла, от которого идёт обход.
        /// </summary>
        public void DrawDebug(Graphics g, int value)
        {
            Color color = value != 0 ? Color.Green : Color.Blue;
            Walk((a, b) =>
            {
                DrawSegment(g, new Pen(color, 2 * Scale), a, b, 0, 0, 0, 0);
                return false;
            });
            g.DrawString(value.ToString(), new Font(FontFamily.GenericSansSerif, 0.5f * _allign * Scale), new SolidBrush(color), X * Scale, (Y - _allign) * Scale);
        }

        public void DrawTransparent(Graphics g)
        {
            Walk((a, b) =>
            {
                DrawSegment(g, new Pen(Color.LightGray, Scale), a, b, 0, 0, 0, 0);
                return false;
            });
        }

        public void DrawTransparentSelOnly(Graphics g)
        {
            Walk((a, b) =>
            {
                Color color = a.Selected || b.Selected ? Color.LightGray : Color.Black;
                DrawSegment(g, new Pen(color, Scale), a, b, 0, 0, 0, 0);
                return false;
            });
        }

        public void DrawPhantom(Graphics g, int dx, int dy)
        {
            dx = ToGrid(dx);
            dy = ToGrid(dy);
            Walk((a, b) =>
            {
                DrawSegment(g, new Pen(Color.Gray, Scale), a, b, dx, dy, dx, dy);
                return false;
            });
        }

        /// <summary>
        /// Сдвигает только выделенные узлы; отрезок к невыделенному узлу тянется от его места.
        /// </summary>
        public void DrawPhantomSelOnly(Graphics g, int dx, int dy)
        {
            dx = ToGrid(dx);
            dy = ToGrid(dy);
            Walk((a, b) =>
            {
                if (a.Selected || b.Selected)
                {
                    DrawSegment(g, new Pen(Color.Gray, Scale), a, b, a.Selected ? dx : 0, a.Selected ? dy : 0, b.Selected ? dx : 0, b.Selected ? dy : 0);
                }
                return false;
            });
        }

        #endregion

        #region XML

        /// <summary>
        /// Пишет граф вложенными элементами Point (posX, posY, addingPoint), начиная с этого узла.
        /// </summary>
        public void ExportToXMLAsStartDot(XmlTextWriter writer)
        {
            _processed = true;
            writer.WriteStartElement("Point");
            writer.WriteAttributeString("posX", X.ToString());
            writer.WriteAttributeString("posY", Y.ToString());
            writer.WriteAttributeString("addingPoint", AddingPoint.ToString());
            foreach (var near in NearDotsList)
            {
                if (!near._processed) near.ExportToXMLAsStartDot(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Читает вложенные узлы элемента Point, на котором стоит reader; reader остаётся на конце
        /// этого элемента.
        /// </summary>
        public void ImportFromXML(XmlTextReader reader)
        {
            ReadNearDots(reader, 0);
        }

        /// <summary>
        /// Как ImportFromXML, но все узлы сдвигаются на tempSize шагов сетки; узел, с которого
        /// начинается вставка, становится концом линии.
        /// </summary>
        public void PasteFromXML(XmlTextReader reader, int tempSize)
        {
            LastPoint = true;
            ReadNearDots(reader, _allign * tempSize);
        }

        private void ReadNearDots(XmlTextReader reader, int shift)
        {
            if (reader.IsEmptyElement) return;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) return;
                if (reader.NodeType != XmlNodeType.Element || reader.Name != "Point") continue;
                var near = new LnkPoint(Convert.ToInt32(reader.GetAttribute("posX")) + shift, Convert.ToInt32(reader.GetAttribute("posY")) + shift, _allign, Scale)
                {
                    AddingPoint = Convert.ToBoolean(reader.GetAttribute("addingPoint"))
                };
                AddNearDot(near);
                near.AddNearDot(this);
                near.ReadNearDots(reader, shift);
            }
        }

        #endregion
    }
}

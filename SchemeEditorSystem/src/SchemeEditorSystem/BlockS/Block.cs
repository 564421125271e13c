using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.BlockS
{
    /// <summary>
    /// Элемент на листе: своя копия описания, выводы и размеры. Размеры и отрисовка - как в
    /// LANNOLIO.BlockPreView, только с шагом сетки листа и его масштабом.
    /// </summary>
    public class Block
    {
        private const string InOutGroup = "Разъёмы";
        private const string TextBlock = "TextBlock";

        private readonly BlockDesc _desc;
        private readonly List<Pin> _pins = new List<Pin>();
        private readonly int _allign;
        private float _scale;
        private int _width;
        private int _height;
        private float _typeSize;

        public bool Selected { get; set; }

        public BlockDesc Desc => _desc;

        public List<Pin> Pins => _pins;

        public bool IsInOut => _desc.group == InOutGroup;

        public Block(BlockDesc desc, int allign, float scale)
        {
            _desc = new BlockDesc(desc);
            _allign = allign;
            _scale = scale;
            _desc.posX = (int)(_allign * Math.Round(_desc.posX / (double)_allign));
            _desc.posY = (int)(_allign * Math.Round(_desc.posY / (double)_allign));
            RebuildPins();
        }

        /// <summary>
        /// Пересоздаёт выводы по описанию (после правки свойств) и возвращает прежние.
        /// </summary>
        public List<Pin> RebuildPins()
        {
            var old = _pins.ToList();
            _pins.Clear();
            _typeSize = 0.5f * _allign;
            const float typeKoef = 0.7f;
            int pinMaxNum = 0;
            int labelSize = 0;
            foreach (PinDesc p in _desc.listPinDesc)
            {
                if (p.Position > pinMaxNum) pinMaxNum = p.Position;
                var pin = new Pin(p, _desc.posX, _desc.posY, _allign, _scale);
                if (pin.PinName.Length > labelSize) labelSize = pin.PinName.Length;
                _pins.Add(pin);
            }
            _height = (pinMaxNum + 1) * _allign;
            string type = _desc.TypeElem ?? string.Empty;
            _width = 2 * _allign < type.Length * _typeSize * typeKoef
                ? (int)(_allign * Math.Ceiling(type.Length * _typeSize * typeKoef / _allign))
                : 2 * _allign;
            if (2 * labelSize * _typeSize * typeKoef > _width)
            {
                _width = (int)(_allign * Math.Ceiling(2 * labelSize * _typeSize * typeKoef / _allign));
            }
            if (IsInOut) _width = 3 * _allign;
            foreach (var pin in _pins.Where(p => p.Orientation == PinOrientation.PO_RIGHT))
            {
                pin.X = _desc.posX + _width + 2 * _allign;
            }
            return old;
        }

        /// <summary>
        /// Выводы, подписанные именем переменной (так их называет восстановление схемы из
        /// программы устройства: "37", "37 S"), или null.
        /// </summary>
        public List<Pin> GetPoint(string varName)
        {
            var list = _pins.Where(p => p.PinName == varName || p.PinName.StartsWith(varName + " ")).ToList();
            return list.Count == 0 ? null : list;
        }

        public void SetScale(float scale)
        {
            _scale = scale;
            foreach (var pin in _pins) pin.Scale = scale;
        }

        public bool IsOn(int x, int y)
        {
            return x >= _desc.posX && x <= _desc.posX + _width + 2 * _allign &&
                   y >= _desc.posY + _allign && y <= _desc.posY + _allign + _height;
        }

        public bool IsInArea(int left, int top, int right, int bottom)
        {
            return _desc.posX >= left && _desc.posX + _width + 2 * _allign <= right &&
                   _desc.posY + _allign >= top && _desc.posY + _allign + _height <= bottom;
        }

        public bool CheckOutOfRange(int dx, int dy, int sizeX, int sizeY)
        {
            int x = _desc.posX + ToGrid(dx);
            int y = _desc.posY + ToGrid(dy);
            return x >= 0 && y >= 0 && x + _width + 2 * _allign <= sizeX && y + _allign + _height <= sizeY;
        }

        public void Move(int dx, int dy, int sizeX, int sizeY)
        {
            if (Math.Abs(dx) < _allign / 2.0 && Math.Abs(dy) < _allign / 2.0) return;
            _desc.posX += ToGrid(dx);
            _desc.posY += ToGrid(dy);
            foreach (var pin in _pins) pin.Move(dx, dy, sizeX, sizeY);
        }

        private int ToGrid(int value)
        {
            return (int)(_allign * Math.Round(value / (double)_allign));
        }

        #region Отрисовка

        public void Draw(Graphics gr, Color color)
        {
            DrawAt(gr, color, 0, 0);
        }

        public void DrawPhantom(Graphics gr, int dx, int dy)
        {
            DrawAt(gr, Color.Gray, ToGrid(dx), ToGrid(dy));
        }

        private void DrawAt(Graphics gr, Color color, int relX, int relY)
        {
            Brush brush = new SolidBrush(color);
            Pen pen = new Pen(color, _scale);
            Font font = new Font(FontFamily.GenericSansSerif, _typeSize * _scale);
            int posX = _desc.posX;
            int posY = _desc.posY;
            if (_desc.propType == TextBlock)
            {
                string text;
                _desc.userData.TryGetValue("text", out text);
                gr.DrawString(text ?? string.Empty, font, brush, (posX + relX + _allign) * _scale, (posY + relY + _allign) * _scale);
                if (Selected) gr.DrawRectangle(pen, (posX + relX + _allign) * _scale, (posY + relY + _allign) * _scale, _width * _scale, _height * _scale);
                return;
            }
            var strFormat = new StringFormat { Alignment = StringAlignment.Center };
            if (!IsInOut)
            {
                gr.DrawRectangle(pen, (posX + relX + _allign) * _scale, (posY + relY + _allign) * _scale, _width * _scale, _height * _scale);
                gr.DrawString(_desc.TypeElem, font, brush, 0.5f * (2 * (posX + relX) + _width + 2 * _allign) * _scale, (posY + relY + _allign) * _scale, strFormat);
            }
            foreach (var pin in _pins)
            {
                if (IsInOut) DrawPinInOut(gr, pin, pen, brush, font, relX, relY);
                else DrawPin(gr, pin, pen, brush, font, relX, relY);
            }
        }

        private void DrawPin(Graphics gr, Pin pin, Pen pen, Brush brush, Font font, int relX, int relY)
        {
            var strFormat = new StringFormat();
            int sYpos = _desc.posY + _allign * (pin.Position + 1);
            int sXpos;
            float r = 0.2f * _allign;
            if (pin.Orientation == PinOrientation.PO_LEFT)
            {
                sXpos = _desc.posX;
                if (pin.PinType == PinType.PT_INVERSE)
                    gr.DrawEllipse(pen, (sXpos + relX + _allign - 2 * r) * _scale, (sYpos + relY - r) * _scale, 2 * r * _scale, 2 * r * _scale);
                strFormat.Alignment = StringAlignment.Near;
                gr.DrawString(pin.PinName, font, brush, (sXpos + relX + _allign) * _scale, (sYpos - 0.3f * _allign + relY) * _scale, strFormat);
            }
            else
            {
                sXpos = _desc.posX + _width + _allign;
                if (pin.PinType == PinType.PT_INVERSE)
                    gr.DrawEllipse(pen, (sXpos + relX) * _scale, (sYpos + relY - r) * _scale, 2 * r * _scale, 2 * r * _scale);
                strFormat.Alignment = StringAlignment.Far;
                gr.DrawString(pin.PinName, font, brush, (sXpos + relX) * _scale, (sYpos - 0.3f * _allign + relY) * _scale, strFormat);
            }
            gr.DrawLine(pen, (sXpos + relX) * _scale, (sYpos + relY) * _scale, (sXpos + relX + _allign) * _scale, (sYpos + relY) * _scale);
        }

        /// <summary>
        /// Вход, выход или журнал рисуется стрелкой с подписью inOutName.
        /// </summary>
        private void DrawPinInOut(Graphics gr, Pin pin, Pen pen, Brush brush, Font font, int relX, int relY)
        {
            var strFormat = new StringFormat();
            float x = _desc.posX + relX;
            float y = _desc.posY + relY + _allign * (pin.Position + 1);
            float a = _allign;
            string label;
            _desc.userData.TryGetValue("inOutName", out label);
            label = label ?? string.Empty;
            float sXpos;
            if (pin.Orientation == PinOrientation.PO_LEFT)
            {
                sXpos = x;
                gr.DrawLine(pen, (x + 4 * a) * _scale, (y - 0.5f * a) * _scale, (x + 4 * a) * _scale, (y + 0.5f * a) * _scale);
                gr.DrawLine(pen, (x + 4 * a) * _scale, (y - 0.5f * a) * _scale, (x + 2 * a) * _scale, (y - 0.5f * a) * _scale);
                gr.DrawLine(pen, (x + 4 * a) * _scale, (y + 0.5f * a) * _scale, (x + 2 * a) * _scale, (y + 0.5f * a) * _scale);
                gr.DrawLine(pen, (x + 2 * a) * _scale, (y - 0.5f * a) * _scale, (x + a) * _scale, y * _scale);
                gr.DrawLine(pen, (x + 2 * a) * _scale, (y + 0.5f * a) * _scale, (x + a) * _scale, y * _scale);
                strFormat.Alignment = StringAlignment.Near;
                gr.DrawString(label, font, brush, (x + 4.5f * a) * _scale, (y - 0.5f * a) * _scale, strFormat);
            }
            else
            {
                sXpos = x + _width + a;
                gr.DrawLine(pen, (x + a) * _scale, (y - 0.5f * a) * _scale, (x + a) * _scale, (y + 0.5f * a) * _scale);
                gr.DrawLine(pen, (x + a) * _scale, (y - 0.5f * a) * _scale, (x + 3 * a) * _scale, (y - 0.5f * a) * _scale);
                gr.DrawLine(pen, (x + a) * _scale, (y + 0.5f * a) * _scale, (x + 3 * a) * _scale, (y + 0.5f * a) * _scale);
                gr.DrawLine(pen, (x + 3 * a) * _scale, (y - 0.5f * a) * _scale, (x + 4 * a) * _scale, y * _scale);
                gr.DrawLine(pen, (x + 3 * a) * _scale, (y + 0.5f * a) * _scale, (x + 4 * a) * _scale, y * _scale);
                strFormat.Alignment = StringAlignment.Far;
                gr.DrawString(label, font, brush, (x + 0.5f * a) * _scale, (y - 0.5f * a) * _scale, strFormat);
            }
            gr.DrawLine(pen, sXpos * _scale, y * _scale, (sXpos + a) * _scale, y * _scale);
        }

        #endregion

        #region XML

        public void ExportToXML(XmlTextWriter writer)
        {
            writer.WriteStartElement("Block");
            writer.WriteAttributeString("type", _desc.TypeElem);
            writer.WriteAttributeString("group", _desc.group ?? string.Empty);
            writer.WriteAttributeString("name", _desc.name ?? string.Empty);
            writer.WriteAttributeString("description", _desc.description ?? string.Empty);
            writer.WriteAttributeString("propType", _desc.propType ?? string.Empty);
            writer.WriteAttributeString("posX", _desc.posX.ToString());
            writer.WriteAttributeString("posY", _desc.posY.ToString());
            foreach (var pin in _desc.listPinDesc)
            {
                writer.WriteStartElement("Pin");
                writer.WriteAttributeString("name", pin.PinName ?? string.Empty);
                writer.WriteAttributeString("type", pin.PinType.ToString());
                writer.WriteAttributeString("orientation", pin.Orientation.ToString());
                writer.WriteAttributeString("position", pin.Position.ToString());
                writer.WriteEndElement();
            }
            foreach (var prop in _desc.userData)
            {
                writer.WriteStartElement("Prop");
                writer.WriteAttributeString("name", prop.Key);
                writer.WriteAttributeString("value", prop.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Читает описание из элемента Block, на котором стоит reader; reader остаётся на конце
        /// этого элемента.
        /// </summary>
        public static BlockDesc ImportFromXML(XmlTextReader reader)
        {
            var desc = new BlockDesc
            {
                TypeElem = reader.GetAttribute("type"),
                group = reader.GetAttribute("group"),
                name = reader.GetAttribute("name"),
                description = reader.GetAttribute("description"),
                propType = reader.GetAttribute("propType"),
                posX = Convert.ToInt32(reader.GetAttribute("posX")),
                posY = Convert.ToInt32(reader.GetAttribute("posY"))
            };
            if (reader.IsEmptyElement) return desc;
            while (reader.Read() && reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType != XmlNodeType.Element) continue;
                if (reader.Name == "Pin")
                {
                    desc.AddPin(reader.GetAttribute("name"),
                        (PinType)Enum.Parse(typeof(PinType), reader.GetAttribute("type")),
                        (PinOrientation)Enum.Parse(typeof(PinOrientation), reader.GetAttribute("orientation")),
                        Convert.ToInt32(reader.GetAttribute("position")));
                }
                else if (reader.Name == "Prop")
                {
                    desc.userData[reader.GetAttribute("name")] = reader.GetAttribute("value");
                }
            }
            return desc;
        }

        #endregion
    }
}

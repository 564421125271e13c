using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SchemeEditorSystem.BlockS;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.LineS;

namespace SchemeEditorSystem.compiler
{
    /// <summary>
    /// Проверяет схему и переводит её в XML, который читают компиляторы: переменная на каждую
    /// линию, элемент с выводами (имя переменной, номер с 1 на каждой стороне, сторона, инверсия)
    /// и свойствами userData.
    /// </summary>
    public class Analyzer
    {
        private List<Connection> _connections = new List<Connection>();
        private List<Block> _blocks = new List<Block>();

        public LogicErrorFlag ErrorFlags { get; private set; }

        /// <summary>
        /// Подключает линии к выводам, оказавшимся в их узлах, и проверяет схему. Возвращает true,
        /// если есть ошибки (они в ErrorFlags, линии с ошибкой помечены Connection.Error).
        /// </summary>
        public bool Analyse(List<Connection> connections, List<Block> blocks)
        {
            _connections = connections;
            _blocks = blocks;
            ErrorFlags = LogicErrorFlag.CORRECT;
            var pins = new HashSet<Pin>(blocks.SelectMany(b => b.Pins));

            foreach (var con in connections)
            {
                // Выводы удалённых или пересозданных элементов становятся простыми узлами.
                foreach (var stale in con.LnkPointList.OfType<Pin>().Where(p => !pins.Contains(p)).ToList())
                {
                    stale.Release(connections);
                }
                ConnectPins(con, pins, connections);
            }

            var connected = new HashSet<Pin>();
            foreach (var con in connections)
            {
                var conPins = con.LnkPointList.OfType<Pin>().Where(pins.Contains).ToList();
                connected.UnionWith(conPins);
                int drivers = conPins.Count(p => p.Orientation == PinOrientation.PO_RIGHT);
                int loads = conPins.Count - drivers;
                var flags = LogicErrorFlag.CORRECT;
                if (conPins.Count == 0) flags |= LogicErrorFlag.NO_IN_OUT;
                else if (drivers == 0) flags |= LogicErrorFlag.NO_INPUT;
                else if (loads == 0) flags |= LogicErrorFlag.NO_OUTPUT;
                if (drivers > 1) flags |= LogicErrorFlag.LOTS_OF_INPUTS;
                if (con.LnkPointList.Any(p => !(p is Pin) && p.NearDotsList.Count < 2))
                    flags |= LogicErrorFlag.POINT_IS_NOT_CONNECTED;
                con.Error = flags != LogicErrorFlag.CORRECT;
                ErrorFlags |= flags;
            }

            foreach (var block in blocks.Where(b => b.Pins.Count > 0))
            {
                int free = block.Pins.Count(p => !connected.Contains(p));
                if (free > 0) ErrorFlags |= LogicErrorFlag.PIN_IS_NOT_CONNECTED;
                if (free == block.Pins.Count) ErrorFlags |= LogicErrorFlag.NO_CONNECTION;
            }

            if (pins.GroupBy(p => new { p.X, p.Y }).Any(g => g.Count() > 1))
                ErrorFlags |= LogicErrorFlag.PIN_INTO_PIN;

            return ErrorFlags != LogicErrorFlag.CORRECT;
        }

        /// <summary>
        /// Узел линии, совпавший с выводом, связывается с ним, и Connection.CorrectPointsOfLine
        /// оставляет на его месте сам вывод.
        /// </summary>
        private static void ConnectPins(Connection con, HashSet<Pin> pins, List<Connection> connections)
        {
            bool linked = false;
            foreach (var point in con.LnkPointList.Where(p => !(p is Pin)).ToList())
            {
                var pin = pins.FirstOrDefault(p => p.X == point.X && p.Y == point.Y);
                if (pin == null || pin.NearDotsList.Contains(point)) continue;
                if (connections.Any(c => c != con && c.LnkPointList.Contains(pin))) continue;
                pin.AddNearDot(point);
                point.AddNearDot(pin);
                if (!con.LnkPointList.Contains(pin)) con.LnkPointList.Add(pin);
                if (point.LastPoint) pin.LastPoint = true;
                linked = true;
            }
            if (!linked) return;
            foreach (var point in con.LnkPointList) point.IsCorrect = false;
            int count;
            do
            {
                count = con.LnkPointList.Count;
                con.IsCorrectLine = false;
                con.CorrectPointsOfLine();
            } while (con.LnkPointList.Count != count);
        }

        /// <summary>
        /// Пишет данные последнего анализа одним корневым элементом. Компиляторы читают атрибуты
        /// по порядку: у block первый - тип, у Pin - name, num, side, option, у Prop - name, value.
        /// </summary>
        public void WriteAnalysedData(XmlWriter writer)
        {
            var varNames = new Dictionary<Pin, string>();
            foreach (var con in _connections)
            {
                foreach (var pin in con.LnkPointList.OfType<Pin>())
                {
                    if (!varNames.ContainsKey(pin)) varNames.Add(pin, con.VarName);
                }
            }

            writer.WriteStartElement("root");
            writer.WriteStartElement("VariableList");
            foreach (var con in _connections)
            {
                writer.WriteStartElement("variable");
                writer.WriteAttributeString("name", con.VarName);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("BlockList");
            foreach (var block in _blocks)
            {
                writer.WriteStartElement("block");
                writer.WriteAttributeString("type", block.Desc.TypeElem);
                writer.WriteStartElement("PinData");
                foreach (var side in new[] { PinOrientation.PO_LEFT, PinOrientation.PO_RIGHT })
                {
                    int num = 1;
                    foreach (var pin in block.Pins.Where(p => p.Orientation == side).OrderBy(p => p.Position))
                    {
                        string name;
                        varNames.TryGetValue(pin, out name);
                        writer.WriteStartElement("Pin");
                        writer.WriteAttributeString("name", name ?? string.Empty);
                        writer.WriteAttributeString("num", (num++).ToString());
                        writer.WriteAttributeString("side", side == PinOrientation.PO_LEFT ? "left" : "right");
                        writer.WriteAttributeString("option", pin.PinType == PinType.PT_INVERSE ? "inverse" : "direct");
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
                writer.WriteStartElement("UserData");
                foreach (var prop in block.Desc.userData)
                {
                    writer.WriteStartElement("Prop");
                    writer.WriteAttributeString("name", prop.Key);
                    writer.WriteAttributeString("value", prop.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}

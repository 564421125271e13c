/*
 * Keeps every wire (Connection) of the scheme in one list and runs all wire work through it. That
 * work covers interactive drawing, automatic wiring between pins, selection and moving, rendering
 * for each app state, merging of touching wires, and XML copy, paste, export and import.
 * Interactive drawing must follow the order AddLine, then AddPointToLastLine and
 * DrawAddPointPhantom, then CloseLine. These calls work on the last list element, and
 * _lineCreation protects that element from pruning in the meantime. Select records an index that
 * ST_MOVEONE drawing and DrawOneFantom read later. Most per-wire work is passed on to each
 * Connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using static SchematicSystem;
using SchemeEditorSystem.BlockS;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.LineS;

namespace SchemeEditorSystem.managers
{
    public class LineManager
    {
        /// <summary>
        /// List order matters: the last element is the wire being drawn, GetLineList names wires by
        /// position, and Select, IsOnSelectedLine and MoveOne take the first match.
        /// </summary>
        private List<Connection> _connList = new List<Connection>();

        /// <summary>
        /// Index into _connList set by Select; it is not adjusted when wires are removed or
        /// reordered.
        /// </summary>
        private int _numOneLine;
        /// <summary>
        /// Three-point preview wire, rebuilt in place by DrawAddPointPhantom for each frame rather
        /// than stored in _connList.
        /// </summary>
        private Connection _phantomConn;

        /// <summary>
        /// True from AddLine until CloseLine; while set, Draw and DrawDebug keep wires that have
        /// fewer than two points.
        /// </summary>
        private bool _lineCreation;

        private int _allign;
        private float _scale;
        public event Action UndoAction;
        
        /// <summary>
        /// Within this class it is only ever cleared, by CheckSelectedLine, when some connection
        /// reports Check as false.
        /// </summary>
        public bool CheckOutOfRangeConnection
        {
            get;
            set;
        }
        /// <summary>
        /// Renames every wire by position (var0, var1, ...), replacing names given at creation,
        /// import or paste, and returns the live list itself.
        /// </summary>
        public List<Connection> GetLineList()
        {
            for (int i = 0; i < _connList.Count; i++)
                _connList[i].VarName = "var" + i;

            return _connList;
        }

        public LineManager(int inpAllign, float inpScale)
        {
            _allign = inpAllign;
            _scale = inpScale;
            // The three dots get placeholder positions here so that indexes 0 to 2 exist when
            // DrawAddPointPhantom repositions them.
            _phantomConn = new Connection(_allign, _scale, "temp");

            _phantomConn.AddNextDot(0, 0, false, true);
            _phantomConn.AddNextDot(1, 1, false, true);
            _phantomConn.AddNextDot(2, 2, false, true);
        }

        public void AddLine()
        {
            // With two wires already present, the new one is named v3.
            _connList.Add(new Connection(_allign, _scale, "v" + (_connList.Count + 1)));
            _lineCreation = true;
        }

        public void AddPointToLastLine(int inpX, int inpY)
        {
            // AddLine must have run first; on an empty list the index is -1 and the call throws.
            _connList[_connList.Count - 1].AddNextPoint(inpX, inpY, true);
        }

        /// <summary>
        /// Adds a corner at (nodePoint.X, pin.Y) and links it both ways to the node and the pin.
        /// For example, node (40,10) and pin (100,50) give the corner (40,50), so the branch runs
        /// vertically and then horizontally into the pin.
        /// </summary>
        private LnkPoint AddNextPointTree(LnkPoint nodePoint, Pin pin, Connection con)
        {
            LnkPoint tempPoint = new LnkPoint(nodePoint.X, pin.Y, _allign, _scale) { AddingPoint = false };
            tempPoint.AddNearDot(nodePoint);
            tempPoint.AddNearDot(pin);
            nodePoint.AddNearDot(tempPoint);
            pin.AddNearDot(tempPoint);

            con.LnkPointList.AddRange(new LnkPoint[] { tempPoint, pin });
            return tempPoint;
        }

        /// <summary>
        /// Places a junction on inpPin's row. If pin lies to the right, X falls between inpPin.X +
        /// _allign and pin.X; otherwise X falls up to 150 to the right of inpPin. X values already
        /// in random are avoided where possible.
        /// </summary>
        private LnkPoint CreateNodePoint(Pin inpPin, Pin pin, Connection c, List<int>  random)
        {
            int nodeX = inpPin.X < pin.X ? GetNextRandomValue(inpPin.X + _allign, pin.X, random) : GetNextRandomValue(inpPin.X + _allign, inpPin.X + 150, random);
            var node = new LnkPoint(nodeX, inpPin.Y, _allign, _scale) { AddingPoint = false };
            node.AddNearDot(inpPin);
            inpPin.AddNearDot(node);

            c.LnkPointList.Add(node);
            return node;
        }

        /// <summary>
        /// Random.Next excludes x2, but the result is then rounded to the nearest multiple of
        /// _allign. With _allign 10, 47 gives 4.7, which rounds to 50. 45 gives 4.5, which rounds
        /// to even, so 40. A value can therefore equal x2 after rounding. After 10 attempts a value
        /// already in randVal is accepted anyway, and the chosen value is always recorded.
        /// </summary>
        private int GetNextRandomValue(int x1, int x2, List<int> randVal)
        {
            Random rnd = new Random();
            int randomValue;
            int k = 0;
            do
            {
                randomValue = rnd.Next(x1, x2);
                randomValue = (int)(_allign * Math.Round(((double)randomValue / (double)_allign)));
                k++;
            } while (randVal.Contains(randomValue) && k < 10);

            randVal.Add(randomValue);
            return randomValue;
        }

        public void CloseLine()
        {
            // A wire left with fewer than two points, such as one made by a single click, is
            // discarded.
            if (_connList[_connList.Count - 1].LnkPointList.Count < 2)
                _connList.RemoveAt(_connList.Count - 1);

            _lineCreation = false;
        }

        public bool IsPointAdding()
        {
            return _lineCreation;
        }

        public void SetScale(float inScale)
        {
            // The stored _scale is updated too, so wires created later use the new scale.
            _phantomConn.SetScale(inScale);
            _scale = inScale;
            foreach (var con in _connList)
                con.SetScale(inScale);
        }

        public void SetVarValue(string name, int value)
        {
            // Every wire with a matching VarName gets the value; if none matches, nothing changes.
            foreach (var con in _connList)
            {
                if (con.VarName == name)
                    con.VarValue = value;
            }
        }

        public bool IsOnLine(int x, int y)
        {
            return _connList.Any(i => i.IsOnLine(x, y));
        }

        public bool IsOnSelectedLine(int x, int y)
        {
            // Only the first wire under the point is tested, so a selected wire lying under an
            // unselected one earlier in the list gives false.
            var conn = _connList.FirstOrDefault(b => b.IsOnLine(x, y));
            return conn != null && conn.IsSelected(x, y);
        }

        public void MoveSelected(int x, int y, int sizeX, int sizeY)
        {
            foreach (var con in _connList)
            {
                con.MoveSelected(x, y, sizeX, sizeY);
            }
        }

        public void CheckSelectedLine(int x, int y, int sizeX, int sizeY)
        {
            foreach (var con in _connList)
            {
                con.CheckedPoint(x, y, sizeX, sizeY);
                if (!con.Check) CheckOutOfRangeConnection = false;
            }
        }

        public void AreaSelection(int ltX, int ltY, int rlX, int rlY)
        {
            foreach (var con in _connList)
            {
                con.AreaSelection(ltX, ltY, rlX, rlY);
            }
        }

        public void Select(int x, int y)
        {
            // Wires are searched in list order; a miss leaves _numOneLine unchanged.
            var con = _connList.FirstOrDefault(c => c.IsOnLine(x, y));

            if (con == null)
                return;

            _numOneLine = _connList.IndexOf(con);
            con.Select(x, y);
        }

        public void DeselectAll()
        {
            foreach (var con in _connList)
            {
                con.SetSelected(false);
            }
        }

        public void SelectAll()
        {
            foreach (var con in _connList)
            {
                con.SetSelected(true);
            }
        }

        public int CountSelected()
        {
            return _connList.Count(con => con.IsSelected());
        }

        public void MoveOne(int x, int y, int sizeX, int sizeY)
        {
            // Moves only the first selected wire in list order.
            var conn = _connList.FirstOrDefault(c => c.IsSelected());
            if (conn != null) conn.MoveSelected(x, y, sizeX, sizeY);
        }

        public void DeleteSelected()
        {
            // A snapshot is needed because the loop removes and appends elements of _connList.
            var connections = _connList.Where(con => con.IsSelected()).Select(con => con).ToList();

            foreach (var con in connections)
            {
                // The surviving pieces are appended at the end, after the snapshot, so they are
                // not processed again; the order of the other wires shifts.
                var newConnections = con.DeleteSelected();
                _connList.Remove(con);
                _connList.AddRange(newConnections);
            }
        }

        public void DeleteAll()
        {
            _connList.Clear();
        }

        public void Draw(Graphics gr, AppState state)
        {
            // i advances only when nothing was removed, so the element that moves into slot i is
            // still checked.
            for (int i = 0; i < _connList.Count; )
            {
                if (_connList[i].LnkPointList.Count < 2 && !_lineCreation)
                    _connList.Remove(_connList[i]);
                else
                    i++;
            }

            if (state == AppState.ST_MOVEONE)
            {
                for (int i = 0; i < _connList.Count; i++)
                {
                    // _numOneLine is the wire last picked by Select, the one MoveOne moves.
                    if (i != _numOneLine)
                        _connList[i].Draw(gr);
                    else
                        _connList[i].DrawTransparent(gr);
                }
            }
            else if (state == AppState.ST_MOVESELECTED)
            {
                foreach (var con in _connList)
                {
                    if (con.IsSelected())
                    {
                        // Selected wires are drawn transparent while a group move is in progress.
                        con.DrawTransparentSelOnly(gr);
                    }
                    else con.Draw(gr);
                }
            }
            else
            {
                foreach (var con in _connList)
                {
                    con.Draw(gr);
                }
            }
        }

        public void DrawDebug(Graphics gr)
        {
            foreach (var con in _connList.ToList())
            {
                // A copy is enumerated, so short wires can be removed from the list here.
                if (con.LnkPointList.Count < 2 && !_lineCreation)
                    _connList.Remove(con);
                else con.DrawDebug(gr);
            }
        }

        public void DrawOneFantom(Graphics gr, int relX, int relY)
        {
            // Select must have hit a wire first; otherwise _numOneLine may not point at the
            // intended wire.
            _connList[_numOneLine].DrawOnePhantom(gr, relX, relY);
        }

        public void DrawPhantoms(Graphics gr, int relX, int relY)
        {
            foreach (var con in _connList)
            {
                con.DrawPhantom(gr, relX, relY);
            }
        }

        /// <summary>
        /// The preview runs from the last point of the wire to the cursor as an L-shape. If the
        /// last segment is horizontal, the bend goes vertical first; otherwise it goes horizontal
        /// first. For example, previous point (10,20), last point (50,20) and cursor (80,60) give
        /// the corner (50,60).
        /// </summary>
        public void DrawAddPointPhantom(Graphics gr, int x, int y)
        {
            var lastconn = _connList[_connList.Count - 1];
            lastconn.DrawAddPointPhantom(gr, x, y);

            _phantomConn.LnkPointList[0].SetPosition(lastconn.LnkPointList[lastconn.LnkPointList.Count - 1].X, lastconn.LnkPointList[lastconn.LnkPointList.Count - 1].Y);
            if (lastconn.LnkPointList.Count > 1 && _phantomConn.LnkPointList[0].Y ==
                lastconn.LnkPointList[lastconn.LnkPointList.Count - 2].Y)
            {
                _phantomConn.LnkPointList[1].SetPosition(_phantomConn.LnkPointList[0].X, y);
            }
            else
            {
                _phantomConn.LnkPointList[1].SetPosition(x, _phantomConn.LnkPointList[0].Y);
            }

            _phantomConn.LnkPointList[2].SetPosition(x, y);
            _phantomConn.DrawTransparent(gr);
        }

        /// <summary>
        /// For two pins, a wire goes from the PO_RIGHT pin to the PO_LEFT pin, and First throws if
        /// either orientation is missing. For more than two pins, one right pin fans out to a new
        /// point at each left pin. For fewer than two pins, nothing is created.
        /// </summary>
        public void AddLineOnPoints(List<Pin> points)
        {
            if (points.Count == 2)
            {
                _connList.Add(new Connection(_allign, _scale, "var" + (_connList.Count + 1)));

                var pPin = points.First(p => p.Orientation == PinOrientation.PO_RIGHT);
                var pX = new LnkPoint(pPin.X, pPin.Y, _allign, _scale) { AddingPoint = false };

                pPin = points.First(p => p.Orientation == PinOrientation.PO_LEFT);
                var pY = new LnkPoint(pPin.X, pPin.Y, _allign, _scale) { AddingPoint = false };

                _connList[_connList.Count - 1].AddNextDot(pX.X, pX.Y, false, false);
                _connList[_connList.Count - 1].AddNextDot(pY.X, pY.Y, false, false);
            }
            else if (points.Count > 2)
            {
                var pPin = points.FirstOrDefault(p => p.Orientation == PinOrientation.PO_RIGHT);
                var pypool = points.Select(p => p).Where(p => p.Orientation == PinOrientation.PO_LEFT).ToList();
                Connection con = new Connection(_allign, _scale, "var" + (_connList.Count + 1));

                con.AddNextDot(pPin.X, pPin.Y, false, false);

                foreach (var point in pypool.Select(point => new LnkPoint(point.X, point.Y, _allign, _scale) { AddingPoint = false }))
                {
                    // The new points are linked to the Pin object itself, not to the dot that
                    // AddNextDot created from it.
                    pPin.NearDotsList.Add(point);
                    point.NearDotsList.Add(pPin);
                    con.LnkPointList.Add(point);
                }

                _connList.Add(con);
            }
        }
        /// <summary>
        /// Compares every ordered pair of wires. After the first successful merge it removes the
        /// absorbed wire and restarts through recursion, so it ends once no pair can merge. Each
        /// merge removes one wire, which bounds the recursion depth. The reader is only passed on
        /// to the recursive call. Index errors show a message and raise UndoAction if anyone has
        /// subscribed.
        /// </summary>
        public void CheckForUnion(XmlTextReader reader)
        {
            try
            {
                for (int i = 0; i < _connList.Count; i++)
                {
                    for (int j = 0; j < _connList.Count; j++)
                    {
                        if (_connList[i] != _connList[j])
                            if (_connList[i].UnionConnectionIfPossible(_connList[j]))
                            {
                                _connList.Remove(_connList[j]);
                                CheckForUnion(reader);
                                return;
                            }
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                MessageBox.Show("При выполнении действия возникла ошибка.");
                if (UndoAction != null)
                {
                    UndoAction();
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                MessageBox.Show("При выполнении действия возникла ошибка.");
                if (UndoAction != null)
                {
                    UndoAction();
                }
            }

        }

        /// <summary>
        /// Writes only the selected wires into a ConnList element.
        /// </summary>
        public void CopyFromXML(XmlTextWriter writer)
        {
            writer.WriteStartElement("ConnList");

            foreach (var con in _connList)
            {
                if (con.IsSelected())
                    con.ExportToXML(writer);
            }

            writer.WriteEndElement();
        }

        public void PasteFromXML(XmlTextReader reader, int tempSize)
        {


            // Existing wires are deselected so that, afterwards, only the pasted wires are
            // selected.
            foreach (var con in _connList)
            {
                con.SetSelected(false);
            }

            reader.Read();


            while (!(reader.Name == "ConnList" && reader.NodeType == XmlNodeType.EndElement) || reader.NodeType == XmlNodeType.None)
            {
                if (reader.Name == "Connection")
                {
                    // Pasted wires keep their source name with _copy appended; tempSize is handed
                    // to each Connection.
                    Connection con = new Connection(_allign, _scale, reader.GetAttribute("varName") + "_copy");
                    con.PasteFromXML(reader, tempSize);
                    con.SetSelected(true);
                    _connList.Add(con);
                }
                reader.Read();

            }
        }

        public void ExportToXML(XmlTextWriter writer)
        {
            writer.WriteStartElement("ConnList");

            foreach (var con in _connList)
            {
                // Wires with fewer than two points are not written.
                if (con.LnkPointList.Count > 1)
                    con.ExportToXML(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Adds to the existing wires without clearing them. It stops at the ConnList end element
        /// or at the end of input, and removes duplicate points from each wire it reads.
        /// </summary>
        public void ImportFromXML(XmlTextReader reader)
        {
            reader.Read();

            while (reader.Name != "ConnList" || reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.Name == "Connection")
                {
                    Connection con = new Connection(_allign, _scale, reader.GetAttribute("varName"));
                    con.ImportFromXML(reader);
                    con.RemoveDublicatePoint();
                    _connList.Add(con);
                }
                reader.Read();
                if (reader.NodeType == XmlNodeType.None)
                    return;
            }
        }
    }
}

/*
 * Represents one wire of a schematic as a graph of LnkPoint nodes (some of them Pin objects)
 * linked through each node's NearDotsList, with _dotList kept as a flat list of those nodes. The
 * point flagged LastPoint is the entry for graph walks: drawing, hit testing, joining and
 * RefreshList start from it after ResetProcessed, and AddNextDot extends the wire from it. Editing
 * methods (adding, moving, deleting, merging with another Connection, removing coincident points)
 * change the links first and then rebuild or patch _dotList to match. Deleting can split the wire,
 * so it returns the surviving pieces as new Connection objects. Export and import write and read
 * the graph as XML starting from one point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SchemeEditorSystem.BlockS;
using Pin = SchemeEditorSystem.BlockS.Pin;

namespace SchemeEditorSystem.LineS
{
    public class Connection
    {
        /// <summary>
        /// Flat list of the wire's points; the links themselves live in each point's NearDotsList,
        /// and RefreshList or the XML loaders rebuild this list from those links.
        /// </summary>
        private readonly List<LnkPoint> _dotList;
        /// <summary>
        /// Grid step in model units: CheckForLoop snaps to it, and AddAutoPoints and MoveSelected
        /// use half of it as a threshold.
        /// </summary>
        private int _allign;
        private float _scale;
        private bool _error;
        /// <summary>
        /// Scratch output of CheckOutOfRangePoint, overwritten for every selected point.
        /// </summary>
        private bool _checkLine;
        /// <summary>
        /// Result of the last CheckedPoint call.
        /// </summary>
        public bool Check { get; private set; }       
        public List<LnkPoint> LnkPointList => _dotList;
        /// <summary>
        /// Guard for CorrectPointsOfLine: once true that method returns at once, so it must be set
        /// back to false before another pass.
        /// </summary>
        public bool IsCorrectLine { get; set; }

        public Connection(int inpAllign, float inpScale, string inpVarName)
        {
            _dotList = new List<LnkPoint>();
            _allign = inpAllign;
            _scale = inpScale;
            VarName = inpVarName;
        }

        public Connection(LnkPoint first, int inpAllign, float inpScale, string inpVarName)
        {
            _dotList = new List<LnkPoint>();
            _dotList.Add(first);
            _allign = inpAllign;
            _scale = inpScale;
            VarName = inpVarName;
            // Marks the given point as the wire's start so walks and AddNextDot begin there.
            _dotList[0].LastPoint = true;
        }

        public void DrawAddPointPhantom(Graphics gr, int x, int y)
        {
            // The ±3 is applied after scaling, so the blue cross keeps the same size at any zoom.
            gr.DrawLine(Pens.Blue, x * _scale - 3, y * _scale - 3, x * _scale + 3, y * _scale + 3);
            gr.DrawLine(Pens.Blue, x * _scale + 3, y * _scale - 3, x * _scale - 3, y * _scale + 3);
        }
        public void AddNextPoint(int x, int y, bool addingPoint = true)
        {
            // CheckForLoop snaps (x, y) to the grid and refuses a spot on an existing point or
            // strictly inside a horizontal or vertical span between two points; then nothing is
            // added.
            if (CheckForLoop(x, y)) return;

            AddNextDot(x, y, addingPoint);
        }
        public void AddNextDot(int x, int y, bool addingPoint, bool auto = true)
        {
            if (_dotList.Count != 0)
            {
                // When the list is not empty a dot flagged LastPoint must exist; the flag moves to
                // the new point, so the next call continues from it.
                var lastdotBufer = _dotList.FindLast(d => d.LastPoint);
                // With auto on, a corner point may be inserted first, and the new point is then
                // linked to the corner instead of to the old end.
                var autoN = auto ? AddAutoPoints(x, y, lastdotBufer) : null;
                var newPoint = autoN == null ? lastdotBufer.CreateNearDot(x, y) : autoN.CreateNearDot(x, y);
                lastdotBufer.LastPoint = false;
                newPoint.LastPoint = true;
                newPoint.AddingPoint = addingPoint;
                _dotList.Add(newPoint);
            }
            else
            {
                // The first point of an empty wire is created on its own and becomes its start.
                var newPoint = new LnkPoint(x, y, _allign, _scale);
                newPoint.AddingPoint = addingPoint;
                newPoint.LastPoint = true;
                _dotList.Add(newPoint);
            }            
        }

        private LnkPoint AddAutoPoints(int x, int y, LnkPoint lastDot)
        {
            // A corner is added only for a diagonal step: both offsets must exceed half the grid
            // step (integer division, so 5 for a step of 10). Offsets of (20, 3) add nothing and
            // the new point links straight to the last one.
            if (Math.Abs(lastDot.X - x) > _allign / 2 && Math.Abs(lastDot.Y - y) > _allign / 2)
            {
                LnkPoint addDot;
                // If the segment into lastDot from the point before it in the list is horizontal,
                // the corner goes vertical first, otherwise horizontal first. Example: previous
                // (-20,0), last (0,0), target (30,40) gives corner (0,40); with previous (0,-20)
                // it gives (30,0).
                if (_dotList.Count > 1 && lastDot.Y == _dotList[_dotList.Count - 2].Y)
                {
                    addDot = lastDot.CreateNearDot(lastDot.X, y);
                }
                else
                {
                    addDot = lastDot.CreateNearDot(x, lastDot.Y);
                }
                // The corner is neither an adding point nor the end, and it is stored before the
                // caller adds the real new point.
                addDot.AddingPoint = false;
                addDot.LastPoint = false;
                _dotList.Add(addDot);
                return addDot;
            }

            return null;
        }

        public void ResetProcessed()
        {
            // Called before each walk over the point graph; every drawing, hit-test, join, refresh
            // and export method calls it first.
            foreach (var dot in _dotList)
            {
                dot.ResetProsessed();
            }
        }

        public void SetScale(float scale)
        {
            _scale = scale;
            // Each point holds its own scale, so all must be updated for drawing to stay
            // consistent.
            foreach (var dot in _dotList)
            {
                dot.Scale = scale;
            }
        }

        public bool IsOnSegment(int X, int Y)
        {
            ResetProcessed();
            var lastDot = _dotList.FindLast(d => d.LastPoint);
            return lastDot.IsOnSegment(X, Y);
        }

        public bool IsOnLine(int X, int Y)
        {
            // A hit on any segment or on any single point counts as a hit on the wire.
            if (IsOnSegment(X, Y)) return true;
            foreach (var l in _dotList)
            {
                if (l.IsOnPoint(X, Y))
                return true;
            }

            return false;
        }

        public bool SelSegment(int X, int Y)
        {
            ResetProcessed();
            var lastDot = _dotList.FindLast(d => d.LastPoint);
            return lastDot.SelSegment(X, Y);
        }

        public void CorrectPointsOfLine()
        {
            if(IsCorrectLine) return;
            var removed = false;
            LnkPoint removedPoint = null;
            // Looks for a point not yet marked IsCorrect that has a mutually linked twin at the
            // same coordinates and folds the pair into one. A Pin survives over a plain point; two
            // pins merge only when their Orientation matches; two plain points are left alone.
            foreach (var lnkPoint1 in LnkPointList.Where(lnkPoint1 => !lnkPoint1.IsCorrect))
            {
                foreach (var lnkPoint2 in LnkPointList.Where(lnkPoint2 => lnkPoint2 != lnkPoint1)
                    .Where(lnkPoint2 => lnkPoint2.X == lnkPoint1.X && lnkPoint2.Y == lnkPoint1.Y &&
                                        lnkPoint1.NearDotsList.Contains(lnkPoint2) &&
                                        lnkPoint2.NearDotsList.Contains(lnkPoint1)))
                {
                    if (lnkPoint1 is Pin && !(lnkPoint2 is Pin))
                    {
                        ReplaceTwoOnOneDot(lnkPoint1, lnkPoint2);
                        removedPoint = lnkPoint2;
                        removed = true;
                    }
                    else if (lnkPoint2 is Pin && !(lnkPoint1 is Pin))
                    {
                        ReplaceTwoOnOneDot(lnkPoint2, lnkPoint1);
                        removedPoint = lnkPoint1;
                        removed = true;
                    }
                    else if (lnkPoint1 is Pin && lnkPoint2 is Pin)
                    {
                        var pin1 = lnkPoint1 as Pin;
                        var pin2 = lnkPoint2 as Pin;
                        if (pin1.Orientation == pin2.Orientation)
                        {
                            ReplaceTwoOnOneDot(lnkPoint1, lnkPoint2);
                            removedPoint = lnkPoint2;
                            removed = true;
                        }
                    }

                    // Only the first twin found is handled, whatever the outcome.
                    break;
                }

                // After a merge the scan stops before lnkPoint1 is marked correct, so at most one
                // point is removed per call.
                if (removed)
                {
                    break;
                }                                   
                lnkPoint1.IsCorrect = true;
            }

            if (removed)
            {
                // The removal waits until both loops are done, because removing from a List while
                // it is enumerated throws InvalidOperationException.
                LnkPointList.Remove(removedPoint);
            }
            // Set even after a merge, so another merge only happens once IsCorrectLine is reset.
            IsCorrectLine = true;
        }

        private void ReplaceTwoOnOneDot(LnkPoint point1, LnkPoint point2)
        {
            // point1 survives: the pair is unlinked, point2's other neighbours are added to point1
            // and each is relinked from point2 to point1. point2 keeps its own list and must be
            // dropped from _dotList by the caller.
            point1.NearDotsList.Remove(point2);
            point2.NearDotsList.Remove(point1);
            point1.NearDotsList.AddRange(point2.NearDotsList);
            foreach (var nearPoint in point2.NearDotsList)
            {
                nearPoint.NearDotsList.Remove(point2);
                nearPoint.NearDotsList.Add(point1);
            }
        }

        public bool UnionConnectionIfPossible(Connection connect)
        {          
            // Tries three ways in order: a coordinate shared by both wires, then a join at
            // connect's first point, then at its last point in list order; false if none applies.
            if (FindOverlapPoints(connect)) return true;

            var unionPoint = connect.LnkPointList[0];
            if (TryUnionConnections(connect, unionPoint)) return true;

            unionPoint = connect.LnkPointList[connect.LnkPointList.Count - 1];
            return TryUnionConnections(connect, unionPoint);
        }

        private bool FindOverlapPoints(Connection connect)
        {
            foreach (var point in LnkPointList)
            {
                foreach (var connPoint in connect.LnkPointList.Where(connPoint => connPoint.X == point.X && connPoint.Y == point.Y))
                {
                    // Only the first coinciding pair is merged; the method returns from inside the
                    // loops.
                    point.UnionOverlapPoints(connPoint);
                    foreach (var connLnkPoint in connect._dotList)
                    {
                        // connect's points lose their LastPoint flags so this wire's start is the
                        // one RefreshList uses; AddToList then refills the list starting from it.
                        connLnkPoint.LastPoint = false;
                    }
                    RefreshList();
                    return true;
                }
            }

            return false;
        }

        private bool TryUnionConnections(Connection connect, LnkPoint unionPoint)
        {
            ResetProcessed();
            // Takes the first LastPoint dot; with none the join fails.
            var lastDot = _dotList.FirstOrDefault(d => d.LastPoint);
            if (lastDot != null && lastDot.UnionLineIfPossible(unionPoint))
            {
                foreach (var connLnkPoint in connect._dotList)
                {
                    connLnkPoint.LastPoint = false;
                }
                RefreshList();
                return true;
            }

            return false;
        }

        private bool CheckForLoop(int x, int y)
        {
            // Snaps to the nearest multiple of the grid step; Math.Round rounds halves to even, so
            // with step 10, x=14 gives 10, 15 gives 20 and 25 gives 20.
            x = (int)(_allign * Math.Round(x / (double)_allign));
            y = (int)(_allign * Math.Round(y / (double)_allign));
            foreach (var lnkPoint1 in _dotList)
            {
                if (lnkPoint1.X == x && lnkPoint1.Y == y)
                {
                    return true;
                }
                // Every ordered pair of points is tried, linked or not, so a spot between any two
                // aligned points of the wire is rejected too.
                foreach (var lnkPoint2 in _dotList)
                {
                    if(lnkPoint1 == lnkPoint2) continue;
                    if(IsOnLine(lnkPoint1.X, lnkPoint1.Y, lnkPoint2.X, lnkPoint2.Y, x, y)) return true;
                }
            }

            return false;
        }

        private bool IsOnLine(int xp1, int yp1, int xp2, int yp2, int x, int y)
        {
            // True only when (x,y) lies strictly between the two points on a shared vertical or
            // horizontal line; endpoints and diagonal pairs never match. Example: (0,0),(0,20)
            // with (0,10) is true, with (0,20) false.
            if (xp1 == x && xp2 == x)
            {
                var max = Math.Max(yp1, yp2);
                var min = Math.Min(yp1, yp2);
                if (max - y > 0 && min - y < 0) return true;
            }

            if (yp1 == y && yp2 == y)
            {
                var max = Math.Max(xp1, xp2);
                var min = Math.Min(xp1, xp2);
                if (max - x > 0 && min - x < 0) return true;
            }

            return false;
        }

        public void CheckedPoint(int x, int y, int sizeX, int sizeY)
        {                       
            // Starts true and turns false if any selected point fails its range check; with
            // nothing selected it stays true.
            Check = true;
            foreach (var point in _dotList)
            {
                if (!point.Selected) continue;
                point.CheckOutOfRangePoint(x, y, sizeX, sizeY, out _checkLine);
                if (!_checkLine)
                {
                    Check = false;
                }
            }
        }

        public void MoveSelected(int x, int y, int sizeX, int sizeY)
        {
            // Drags shorter than half a grid step on both axes are ignored: with step 10, (4,-4)
            // does nothing and (5,0) moves.
            if (Math.Abs(x) < _allign / 2.0 && Math.Abs(y) < _allign / 2.0) return;
            var addPoints = new List<LnkPoint>();
            foreach (var point in _dotList)
            {
                // Unselected points and pins already flagged Moved stay where they are.
                if (!point.Selected || point is Pin && (point as Pin).Moved) continue;
                // A pin is not moved; a new plain point is inserted between it and all its former
                // neighbours and takes over the selection, so the wire bends away from the fixed
                // pin.
                if (point is Pin)
                {
                    var add = new LnkPoint(0, 0, 0, 0);
                    // With a negative offset on either axis the new point starts on the pin,
                    // otherwise already shifted by (x, y). It is not moved in this call, as it
                    // joins _dotList only after the loop.
                    if (x < 0 || y < 0)
                    {
                        add = new LnkPoint(point.X, point.Y, _allign, _scale) {AddingPoint = false, LastPoint = false, Selected = true};
                    }
                    else
                    {
                        add = new LnkPoint(point.X + x, point.Y + y, _allign, _scale) {AddingPoint = false, LastPoint = false, Selected = true};
                    }

                    add.NearDotsList.AddRange(point.NearDotsList);
                    point.NearDotsList.Clear();
                    point.NearDotsList.Add(add);
                    point.Selected = false;
                    foreach (var nearPoint in add.NearDotsList)
                    {
                        nearPoint.NearDotsList.Add(add);
                        nearPoint.NearDotsList.Remove(point);
                    }

                    // The pin now has the new point as its only neighbour.
                    add.NearDotsList.Add(point);
                    addPoints.Add(add);
                }
                else
                {
                    point.Move(x, y, sizeX, sizeY);
                }
            }
            // Appended after the loop because _dotList is enumerated above; as the new points stay
            // selected, the next MoveSelected moves them.
            _dotList.AddRange(addPoints);

        }

        public void AreaSelection(int ltX, int ltY, int rlX, int rlY)
        {
            foreach (var point in _dotList)
            {
                // Replaces the selection instead of adding to it: points outside the area are
                // deselected.
                point.Selected = point.IsInArea(ltX, ltY, rlX, rlY);
            }
        }

        public List<Connection> DeleteSelected()
        {
            // Returns the pieces left after removing the selected points; with nothing selected
            // the list is empty.
            List<LnkPoint> selectedPoints = _dotList.Where(d => d.Selected).Select(d => d).ToList();
            if (selectedPoints.Count == 1)
            {
                return DeleteOnePoint(selectedPoints[0]);
            }

            if (selectedPoints.Count > 1)
            {
                return DeleteTwoAndMorePoints(selectedPoints);
            }

            return new List<Connection>();
        }

        /// <summary>
        /// Each former neighbour becomes the start of a separate wire; pieces with fewer than two
        /// points are dropped. The new pieces take this wire's VarName.
        /// </summary>
        private List<Connection> DeleteOnePoint(LnkPoint delPoint)
        {
            var del = new List<Connection>();
            foreach (var lnkPoint in delPoint.NearDotsList)
            {
                lnkPoint.NearDotsList.Remove(delPoint);
                // RefreshList on the new Connection finds only this neighbour in its list, so each
                // piece is gathered starting from that neighbour.
                var newConnection = new Connection(lnkPoint, _allign, _scale, VarName);
                newConnection.RefreshList();
                if(newConnection.LnkPointList.Count >= 2)
                    del.Add(newConnection); 
            }
            delPoint.Selected = false;
            delPoint.NearDotsList.Clear();
            return del;
        }

        private List<Connection> DeleteTwoAndMorePoints(List<LnkPoint> selectedPoints)
        {
            var del = new List<Connection>();
            foreach (var selectedPoint in selectedPoints)
            {
                // Only points at the edge of a selected run, with exactly one selected neighbour,
                // start a piece; cutting the link also removes this point from the neighbour's
                // count.
                if (selectedPoint.NearDotsList.Count(p => p.Selected) != 1) continue;
                var selNear = selectedPoint.NearDotsList.First(p => p.Selected);
                selectedPoint.NearDotsList.Remove(selNear);
                selNear.NearDotsList.Remove(selectedPoint);
                // An unselected copy at the same spot takes over the remaining links, so the piece
                // keeps its end here while the selected original is dropped, and the recursive
                // DeleteSelected below does not remove the copy.
                var startDot = new LnkPoint(selectedPoint.X, selectedPoint.Y, _allign, _scale) {Selected = false};
                startDot.NearDotsList.AddRange(selectedPoint.NearDotsList);
                foreach (var nearDot in startDot.NearDotsList)
                {
                    nearDot.AddNearDot(startDot);
                    nearDot.NearDotsList.Remove(selectedPoint);
                }
                selectedPoint.NearDotsList.Clear();
                var newConnect = new Connection(startDot, _allign, _scale, VarName);
                newConnect.RefreshList();
                // Recursion removes further selected points inside the piece; its pieces then
                // replace this piece, keeping those with two or more points. Example: A-B-C with B
                // and C selected: B cuts its link to C, a copy B' takes A, and A-B' is returned; C
                // then has no selected neighbour.
                var removed = newConnect.DeleteSelected();
                if (removed.Count != 0)
                {
                    del.AddRange(removed.Where(c => c.LnkPointList.Count > 1).Select(c => c));
                }
                else if(newConnect.LnkPointList.Count > 1)
                {
                    del.Add(newConnect);
                }               
            }

            return del;
        }

        public void SetSelected(bool inpSel)
        {
            foreach (var point in _dotList)
            {
                point.Selected = inpSel;
            }
        }

        public bool IsSelected(int x, int y)
        {
            var selPoints = _dotList.Where(d => d.Selected).ToList();
            // Hit test limited to segments of selected points.
            return selPoints.Any(p => p.IsOnSegment(x, y));
        }

        public bool IsSelected()
        {
            return _dotList.Any(i => i.Selected);
        }

        public bool Select(int x, int y)
        {
            SetSelected(false);
            // Selection is cleared first; a point hit wins over a segment hit, and the first point
            // in list order is taken.
            var point = _dotList.FirstOrDefault(p => p.IsOnPoint(x, y));
            if (point != null)
            {
                point.Selected = true;
                return true;
            }

            // With no point hit, the segment test from the start dot decides.
            if (SelSegment(x, y))
            {
                return true;
            }

            return false;
        }

        public bool Error { get => _error; set => _error = value; }

        private void RefreshList()
        {
            ResetProcessed();
            // Points no longer linked to the first LastPoint dot drop out of the rebuilt list;
            // with no flagged point the list is left as it is.
            var lastDot = _dotList.FirstOrDefault(d => d.LastPoint);
            if (lastDot == null) return;
            _dotList.Clear();
            lastDot.AddToList(_dotList);
        }

        public void RemoveDublicatePoint()
        {
            ResetProcessed();
            var dublicatePoints = new List<LnkPoint>();
            // Each pass removes one point of a coinciding pair, so the loop ends once all
            // coordinates are distinct.
            while (FindDublicate(dublicatePoints))
            {
                // dublicatePoints[0] is removed and [1] kept: the two are unlinked, each neighbour
                // of [0] is relinked to [1], and [1] gains those neighbours, skipping links it
                // already has.
                dublicatePoints[0].NearDotsList.Remove(dublicatePoints[1]);
                if (dublicatePoints[0].NearDotsList.Count > 0)
                {
                    foreach (var element in dublicatePoints[0].NearDotsList)
                    {
                        element.NearDotsList.Remove(dublicatePoints[0]);
                        if (element.NearDotsList.Contains(dublicatePoints[1])) continue;
                        element.NearDotsList.Add(dublicatePoints[1]);
                    }
                    foreach (var element in dublicatePoints[0].NearDotsList)
                    {
                        if (dublicatePoints[1].NearDotsList.Contains(element)) continue;
                        dublicatePoints[1].NearDotsList.Add(element);
                    }
                }
                dublicatePoints[1].NearDotsList.Remove(dublicatePoints[0]);
                _dotList.Remove(dublicatePoints[0]);
            }
        }

        private bool FindDublicate(List<LnkPoint> dublicatePoints)
        {
            dublicatePoints.Clear();
            foreach (var point in _dotList)
            {
                // point is the first point in list order that has a twin, so dublicate comes
                // later; that later one goes into slot 0 and is the one removed.
                var dublicate = _dotList.FirstOrDefault(p => p.X == point.X && p.Y == point.Y && p != point);
                if (dublicate != null)
                {
                    dublicatePoints.Add(dublicate);
                    dublicatePoints.Add(point);
                    return true;
                }
            }
            return false;
        }

        public void DrawDebug(Graphics gr)
        {
            ResetProcessed();
            if (_dotList.Count != 0)
            {
                // Drawing starts at the first LastPoint dot; an empty wire or one with no flagged
                // point draws nothing. VarValue is handed to the debug drawing.
                var lastDot = _dotList.FirstOrDefault(d => d.LastPoint);
                if (lastDot == null) return;
                lastDot.DrawDebug(gr, VarValue);
            }
        }

        public void Draw(Graphics gr)
        {
            ResetProcessed();
            if (_dotList.Count != 0)
            {
                var lastDot = _dotList.FirstOrDefault(d => d.LastPoint);
                if (lastDot == null) return;
                // The Error flag is handed to the point drawing.
                lastDot.Draw(gr, _error);
            }
        }

        public void DrawTransparent(Graphics gr)
        {
            ResetProcessed();
            if (_dotList.Count != 0)
            {
                var lastDot = _dotList.FirstOrDefault(d => d.LastPoint);
                if (lastDot == null) return;
                lastDot.DrawTransparent(gr);
            }
        }

        public void DrawTransparentSelOnly(Graphics gr)
        {
            ResetProcessed();
            if (_dotList.Count != 0)
            {
                var lastDot = _dotList.FirstOrDefault(d => d.LastPoint);
                if (lastDot == null) return;
                lastDot.DrawTransparentSelOnly(gr);
            }
        }

        public void DrawOnePhantom(Graphics gr, int relX, int relY)
        {
            ResetProcessed();
            var lastDot = _dotList.FirstOrDefault(d => d.LastPoint);
            if (lastDot == null) return;
            lastDot.DrawPhantom(gr, relX, relY);
        }

        public void DrawPhantom(Graphics gr, int relX, int relY)
        {
            ResetProcessed();
            var lastDot = _dotList.FirstOrDefault(d => d.LastPoint);
            if (lastDot == null) return;
            // Unlike DrawOnePhantom, this hands the offset to the selected-only phantom drawing.
            lastDot.DrawPhantomSelOnly(gr, relX, relY);
        }

        public string VarName { get; set; }
        public int VarValue { get; set; }

        public void PasteFromXML(System.Xml.XmlTextReader reader, int tempSize)
        {
            reader.Read();
            // The pasted copy is shifted by tempSize grid steps on both axes: step 10 and tempSize
            // 2 move a start of (40,30) to (60,50).
            var point = new LnkPoint(Convert.ToInt32(reader.GetAttribute("posX")) + _allign * tempSize, Convert.ToInt32(reader.GetAttribute("posY")) + _allign * tempSize, _allign, _scale);
            _dotList.Add(point);
            point.PasteFromXML(reader, tempSize);
            _dotList.Clear();
            // After LnkPoint reads the linked points, the list is refilled by AddToListNegative
            // from the start point.
            point.AddToListNegative(_dotList);
            reader.Read();
        }

        public void ExportToXML(System.Xml.XmlTextWriter writer)
        {
            ResetProcessed();
            // On an empty wire _dotList[0] below throws ArgumentOutOfRangeException.
            writer.WriteStartElement("Connection");
            writer.WriteAttributeString("varName", VarName);
            // Starts the export from an end of the wire, a point with a single neighbour, and
            // marks it LastPoint; a wire with no such point starts from its first point.
            var point = _dotList.FindLast(p => p.NearDotsList.Count == 1) ?? _dotList[0];
            point.LastPoint = true;
            point.ExportToXMLAsStartDot(writer);
            writer.WriteEndElement();
        }

        public void ImportFromXML(System.Xml.XmlTextReader reader)
        {
            reader.Read();
            // The imported start point becomes the wire's start; Convert turns a missing posX or
            // posY into 0 and a missing addingPoint into false.
            var point = new LnkPoint(Convert.ToInt32(reader.GetAttribute("posX")), Convert.ToInt32(reader.GetAttribute("posY")), _allign, _scale) { LastPoint = true, AddingPoint = Convert.ToBoolean(reader.GetAttribute("addingPoint")) };
            point.ImportFromXML(reader);
            _dotList.Clear();
            point.AddToListNegative(_dotList);
            reader.Read();
        }
    }
}

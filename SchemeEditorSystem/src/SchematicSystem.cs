/*
 * Edits one schematic sheet on a WinForms panel, with blocks kept by a BlockManager and connection
 * lines by a LineManager. Mouse handlers drive a small state machine (AppState) that chooses
 * between area selection, moving a single object and moving the whole selection. Drawing is
 * double-buffered: the back buffer holds the grid and the settled scheme, and the front buffer
 * copies it and adds drag phantoms and the line cursor before it is shown. Each finished edit is
 * stored as an XML snapshot in an in-memory list, and undo and redo rebuild the sheet from that
 * list. The Analyzer checks the lines and blocks after edits and supplies the data for
 * compilation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SYREDOR.Devices;
using System.Xml.Serialization;
using SchemeEditorSystem.compiler;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.managers;
using SchemeEditorSystem;
using SchemeEditorSystem.BlockS;
using System.IO;
using System.Drawing.Drawing2D;

public class SchematicSystem : Panel 
{
    /// <summary>
    /// Mouse interaction states. A press on an object sets ST_SELECT, and the first drag turns it
    /// into ST_MOVEONE or ST_MOVESELECTED. A press on empty space sets ST_AREASELECT. A release
    /// always returns to ST_INACTIVE.
    /// </summary>
    public enum AppState
    {
        ST_AREASELECT,
        ST_SELECT,
        ST_MOVESELECTED,
        ST_MOVEONE,
        ST_INACTIVE
    }

    /// <summary>
    /// Set only by the constructors, after InitSchematicSystem has already taken the sheet size
    /// from the same value.
    /// </summary>
    public SheetFormat SheetFormat { get; }
    public bool IsLandscape { get; private set; }

    private BlockManager _blockManager;
    private LineManager _lineManager;
    private Analyzer _analyzer;
    private AppState _state;
    /// <summary>
    /// Set by ClickOnBlock and ClickOnLine. These two flags decide whether a drag moves just the
    /// clicked object or the whole selection.
    /// </summary>
    private bool _isOneBlockMove = false;
    private bool _isOneLineMove = false;
    private string _deviceName;
    private Device _deviceObj;
    private int _sizeX;
    private int _sizeY;
    /// <summary>
    /// Zoom factor from sheet units to pixels. Mouse positions are divided by it and drawing
    /// multiplies by it.
    /// </summary>
    private float _drawScale;
    /// <summary>
    /// Grid step in sheet units. It is also the unit the sheet size is rounded up to in
    /// ResizeDrawSheet.
    /// </summary>
    private int _drawAllign;
    private bool _addPhantom;
    private bool _dragCondition;

    /// <summary>
    /// Press position in sheet units. Move offsets are measured from it on release.
    /// </summary>
    private int _dragEnterX;
    private int _dragEnterY;
    /// <summary>
    /// Latest pointer position in sheet units, used for phantoms and the red cross cursor.
    /// </summary>
    private int _currX;
    private int _currY;

    private string _panelName;

    /// <summary>
    /// _addLineMode means the user is drawing lines. _createLineMode means the next left click
    /// starts a new line rather than extending the current one.
    /// </summary>
    private bool _addLineMode;
    private bool _debugMode;
    private bool _createLineMode;
    /// <summary>
    /// Points to Redraw and is passed to CheckInputsOutputs so the block manager can request a full
    /// repaint.
    /// </summary>
    private Action RedrawMethod;

    private Crownwood.Magic.Docking.DockingManager _dockingManager;

    private BufferedGraphicsContext _context;
    /// <summary>
    /// _grafx is the front buffer shown on screen and _back is the background buffer. Both are
    /// recreated whenever the panel size changes.
    /// </summary>
    private BufferedGraphics _grafx;
    private BufferedGraphics _back;
    /// <summary>
    /// Reader from the most recent ImportFromXML. It is later passed to the line manager's
    /// CheckForUnion.
    /// </summary>
    private XmlTextReader _reader;
    private bool _checked;

    public int SizeX
    {
        get { return _sizeX; }
        set { _sizeX = value; }
    }

    public int SizeY
    {
        get { return _sizeY;}
        set { _sizeY = value; }
    }

    /// <summary>
    /// Index into _memList of the snapshot the sheet currently matches.
    /// </summary>
    private int _autoBackupCounter = 0;
    /// <summary>
    /// Undo history, where each entry is a UTF-8 XML document of the whole sheet.
    /// </summary>
    private List<byte[]> _memList;
    /// <summary>
    /// Variable names collected by AddBlockDescList. DrawLines joins the pins that share each name.
    /// </summary>
    private List<string> _varNames;

    public bool LinesIsLoaded { get; private set; }

    /// <summary>
    /// Snapshot index that was current just before the loaded lines were drawn. A value of -1 means
    /// they are not drawn.
    /// </summary>
    private int _numOfDrawn;

    /// <summary>
    /// True while the current snapshot is later than _numOfDrawn. For example, with
    /// _autoBackupCounter at 4, setting true stores 3, so the getter is true until an undo brings
    /// the counter back to 3. With the counter at 0, setting true stores -1, which reads as false.
    /// </summary>
    public bool IsDrawnLoadedLines 
    {
        get { return _numOfDrawn < _autoBackupCounter && _numOfDrawn != -1; }
        set
        {
            if (value)
            {
                _numOfDrawn = _autoBackupCounter - 1;
            }
            else
            {
                _numOfDrawn = -1;
            }
        }
    }

    public BlockManager BlockManager 
    {
        get { return _blockManager; }
    }

    /// <summary>
    /// The string device is handed to the property manager, and _deviceObj stays null, so the
    /// Device-based delete and list updates receive null or return early.
    /// </summary>
    public SchematicSystem(string inpName, SheetFormat sFormat, string device, Crownwood.Magic.Docking.DockingManager manager) //конструктор схемной
    {
        _deviceName = device;
        _dockingManager = manager;
        InitSchematicSystem(inpName, sFormat);
        SetDeviceToPropManager(_deviceName);
        SheetFormat = sFormat;
    }

    /// <summary>
    /// Keeps the Device object for DeleteEvent, CutFromXML, RemoveDeletedBlocksFromLists and
    /// UpdateLists.
    /// </summary>
    public SchematicSystem(string inpName, SheetFormat sFormat, Device deviceObj, Crownwood.Magic.Docking.DockingManager manager)
    {
        _deviceObj = deviceObj;
        _dockingManager = manager;
        InitSchematicSystem(inpName, sFormat);
        SetDeviceToPropManager(deviceObj);
        SheetFormat = sFormat;
    }
    

    /// <summary>
    /// Sets the sheet size, panel appearance and mouse and paint handlers. It then calls
    /// InitVariables, which creates the managers and buffers, so the size must already be set
    /// before it runs.
    /// </summary>
    private void InitSchematicSystem(string inpName, SheetFormat sFormat)
    {
        _panelName = inpName;
        // The sizes match ISO A-series dimensions in millimetres, used as sheet units. A format
        // not listed leaves both sizes at 0.
        switch (sFormat)
        {
            case SheetFormat.A4_L:
                _sizeX = 297;
                _sizeY = 210;
                IsLandscape = true;
                break;
            case SheetFormat.A4_P:
                _sizeX = 210;
                _sizeY = 297;
                IsLandscape = false;
                break;
            case SheetFormat.A3_L:
                _sizeX = 420;
                _sizeY = 297;
                IsLandscape = true;
                break;
            case SheetFormat.A3_P:
                _sizeX = 297;
                _sizeY = 420;
                IsLandscape = false;
                break;
            case SheetFormat.A2_L:
                _sizeX = 594;
                _sizeY = 420;
                IsLandscape = true;
                break;
            case SheetFormat.A2_P:
                _sizeX = 420;
                _sizeY = 594;
                IsLandscape = false;
                break;
            case SheetFormat.A1_L:
                _sizeX = 841;
                _sizeY = 594;
                IsLandscape = true;
                break;
            case SheetFormat.A1_P:
                _sizeX = 594;
                _sizeY = 841;
                IsLandscape = false;
                break;
            case SheetFormat.A0_L:
                _sizeX = 1189;
                _sizeY = 841;
                IsLandscape = true;
                break;
            case SheetFormat.A0_P:
                _sizeX = 841;
                _sizeY = 1189;
                IsLandscape = false;
                break;
            default:
                break;
        }
        this.BackColor = Color.White;
        this.BorderStyle = BorderStyle.Fixed3D;
        this.Cursor = Cursors.Cross;
        this.ImeMode = ImeMode.Close;
        this.Location = new Point(0, 0);
        this.Name = "DrawSheetPanel";
        this.Size = new Size(381, 318);
        this.TabIndex = 0;
        this.MouseDown += new MouseEventHandler(DrawSheetPanel_MouseDown);
        this.MouseMove += new MouseEventHandler(DrawSheetPanel_MouseMove);
        this.MouseDoubleClick += DrawSheetPanel_MouseDoubleClick;
        this.Paint += new PaintEventHandler(DrawSheetPanel_Paint);
        this.MouseUp += new MouseEventHandler(DrawSheetPanel_MouseUp);
        this.AllowDrop = true;
        _memList = new List<byte[]>();
        _varNames = new List<string>();
        _numOfDrawn = -1;
        // InitVariables ends in ResizeDrawSheet, which sizes the panel and allocates both buffers
        // from _sizeX and _sizeY.
        InitVariables();
        RedrawMethod = Redraw;
    }

    private void InitVariables()
    {
        _drawScale = 1F;
        _drawAllign = 5;
        _analyzer = new Analyzer();
        _blockManager = new BlockManager(_drawAllign, _drawScale);
        _lineManager = new LineManager(_drawAllign, _drawScale); 
        // An undo requested by the line manager reloads the previous snapshot through this class.
        _lineManager.UndoAction += Undo;
        ResizeDrawSheet();
    }

    private void SetDeviceToPropManager(string device)
    {
        _blockManager.SetDeviceToPropManager(device);
    }

    private void SetDeviceToPropManager(Device deviceObj)
    {
        _blockManager.SetDeviceToPropManager(deviceObj);
    }

    protected override void OnDragEnter(DragEventArgs drgevent)
    {
        if (_debugMode) return;
        // Only a block from the library can be dropped.
        drgevent.Effect = drgevent.Data.GetDataPresent(typeof(BlockDesc).ToString()) ? DragDropEffects.Move : DragDropEffects.None;
        base.OnDragEnter(drgevent);
    }

    protected override void OnDragDrop(DragEventArgs drgevent)
    {
        if (_debugMode) return;
        Point point = PointToClient(new Point(drgevent.X, drgevent.Y));
        // The drop is placed 10 pixels up and left of the pointer, then converted to sheet units.
        // At scale 2, a drop at client point (110, 50) gives posX 50 and posY 20.
        BlockDesc descriptor = (BlockDesc)drgevent.Data.GetData(typeof(BlockDesc).ToString());
        descriptor.posX = (int)((point.X - 10) / _drawScale);
        descriptor.posY = (int)((point.Y - 10) / _drawScale);
        AddBlock(descriptor);
        RedrawBack();
    }

    private void DrawSheetPanel_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        // In debug mode a double-click is handled only while line mode is on.
        if (_debugMode && !_addLineMode) return;

        int x = (int)(e.X/_drawScale);
        int y = (int)(e.Y/_drawScale);
        // The analysis and back-buffer redraw run only when OpenProperties returns true. The front
        // redraw and the snapshot happen on every double-click.
        if (OpenProperties(x,y))
        {
            Analyse();
            RedrawBack();
        }
        RedrawSchematic();
        SaveBackup();
    }

    private void DrawSheetPanel_MouseDown(object sender, MouseEventArgs e)
    {
        if (_debugMode) return;
        // Pixel to sheet units with truncation. At scale 1.25, pixel 101 becomes 80.
        int x = (int)(e.X / _drawScale);
        int y = (int)(e.Y / _drawScale);
        if (_addLineMode)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The first left click after line mode is armed creates an empty line. Every left
                // click then appends a point to the last line.
                if (_createLineMode)
                {
                    _lineManager.AddLine();
                    _createLineMode = false;
                }
                _lineManager.AddPointToLastLine(x,y);
                RedrawSchematic();
            }
            if (e.Button == MouseButtons.Right)
            {
                // A right click while no line is in progress leaves line mode. A right click
                // during a line closes it, merges it with touching lines, analyses, saves a
                // snapshot and arms creation of the next line.
                if (_createLineMode)
                {

                    _createLineMode = false;
                    _addLineMode = false;
                }
                else
                {
                    _createLineMode = true;
                    _lineManager.CloseLine();
                    CheckForUnion();
                    Analyse();
                    SaveBackup();
                    RedrawSchematic();
                }
            }
        }
        else
        {
            if (e.Button == MouseButtons.Left)
            {
                _dragEnterX = x;
                _dragEnterY = y;
                // IsOnObject also updates the selection as a side effect, so the clicked object is
                // already selected here.
                if (IsOnObject(_dragEnterX, _dragEnterY))
                {
                    _state = AppState.ST_SELECT;
                    RedrawBack();
                }
                else
                {
                    _state = AppState.ST_AREASELECT;
                    DeselectAll();
                }
                RedrawSchematic();
            }
        }
        Focus();
        
    }

    private void DrawSheetPanel_MouseUp(object sender, MouseEventArgs e)
    {
        if (_debugMode) return;
        int x = (int) (e.X / _drawScale);
        int y = (int) (e.Y / _drawScale);
        // Both flags are reset to true before the two check calls look at the pending offset. The
        // moves below run only if the flags are still true afterwards.
        _blockManager.CheckOutBlock = true;
        _lineManager.CheckOutOfRangeConnection = true;
        _blockManager.CheckSelectedBlocks(x - _dragEnterX, y - _dragEnterY, SizeX, SizeY);
        _lineManager.CheckSelectedLine(x - _dragEnterX, y - _dragEnterY, SizeX, SizeY);
        switch (_state)
        {
            case AppState.ST_MOVESELECTED:
                if (_blockManager.CheckOutBlock && _lineManager.CheckOutOfRangeConnection)
                {
                    MoveSelected(x - _dragEnterX, y - _dragEnterY, SizeX, SizeY);
                    Analyse();
                    SaveBackup();
                }
                break;
            case AppState.ST_MOVEONE:
                if (_blockManager.CheckOutBlock)
                {
                    MoveOne(x - _dragEnterX, y - _dragEnterY, SizeX, SizeY);
                    var analyse = Analyse();
                    SaveBackup();
                }
                
                break;
            case AppState.ST_AREASELECT:
                int ltX;
                int ltY;
                int rbX;
                int rbY;
                // The corners are normalised so the drag direction does not matter. A drag from
                // (50,40) to (20,60) selects the box from (20,40) to (50,60).
                if (_dragEnterX < x)
                {
                    ltX = _dragEnterX;
                    rbX = x;
                }
                else
                {
                    ltX = x;
                    rbX = _dragEnterX;
                }

                if (_dragEnterY < y)
                {
                    ltY = _dragEnterY;
                    rbY = y;
                }
                else
                {
                    ltY = y;
                    rbY = _dragEnterY;
                }
                AreaSelection(ltX, ltY, rbX, rbY);
                break;
            case AppState.ST_INACTIVE:
                break;
            default:
                break;
        }
        // Every release ends the gesture and clears the drag overlays, whatever the state was.
        _state = AppState.ST_INACTIVE;
        _dragCondition = false;
        _addPhantom = false;
        RedrawBack();
        RedrawSchematic();
    }

    private void DrawSheetPanel_MouseMove(object sender, MouseEventArgs e)
    {
        if (_debugMode) return;
        _currX = (int) (e.X/_drawScale);
        _currY = (int) (e.Y/_drawScale);
        if (_addLineMode)
        {
            // In line mode every move redraws so the cursor cross and the point phantom follow the
            // pointer.
            _addPhantom = true;
            RedrawSchematic();
        }
        else if (e.Button==MouseButtons.Left)
        {
            if (_state == AppState.ST_SELECT)
            {
                // The first drag movement after a press on an object fixes the move kind for the
                // rest of the gesture.
                _state = (_isOneBlockMove || _isOneLineMove) ? AppState.ST_MOVEONE : AppState.ST_MOVESELECTED;
            }
            _dragCondition = true;
            RedrawSchematic();
        }
    }

    private void RecalCulateBuffer()
    {
        // Both buffers come from the shared context and cover the whole panel. Any old buffer is
        // disposed first.
        _context = BufferedGraphicsManager.Current;
        _context.MaximumBuffer = new Size(Width, Height);

        if (_grafx != null)
        {
            _grafx.Dispose();
            _grafx = null;
        }
        using (Graphics target = CreateGraphics())
            _grafx = _context.Allocate(target, new Rectangle(0, 0, Width, Height));

        if (_back != null)
        {
            _back.Dispose();
            _back = null;
        }

        _back = _context.Allocate(CreateGraphics(), new Rectangle(0, 0, Width, Height));

        RedrawBack();
    }

    public void RedrawBack()
    {
        DrawGrid(_back.Graphics);
        DrawBack(_back.Graphics, _state);
    }

    /// <summary>
    /// Used as RedrawMethod. It renders the back buffer to the graphics it was allocated on and
    /// invalidates the panel so Paint shows the result.
    /// </summary>
    private void Redraw()
    {
        RedrawBack();
        _back.Render();
        Invalidate();
    }

    /// <summary>
    /// Composes the front buffer without showing it. The back buffer is copied in, then the
    /// line-creation cross (10 pixels wide) and the drag overlays are drawn on top.
    /// </summary>
    public void UpdateSchematic()
    {
        _back.Render(_grafx.Graphics);
        if (_createLineMode)
        {
            _grafx.Graphics.DrawLine(Pens.Red, _currX * _drawScale - 5, _currY * _drawScale - 5, _currX * _drawScale + 5, _currY * _drawScale + 5);
            _grafx.Graphics.DrawLine(Pens.Red, _currX * _drawScale + 5, _currY * _drawScale - 5, _currX * _drawScale - 5, _currY * _drawScale + 5);
        }
        DrawAction(_grafx.Graphics, _dragCondition, _addPhantom, _state, _dragEnterX, _currX, _dragEnterY, _currY);
    }
    /// <summary>
    /// Puts the composed front buffer on screen immediately, without waiting for a Paint event.
    /// </summary>
    public void RedrawSchematic()
    {
        UpdateSchematic();
        Graphics graph = this.CreateGraphics();
        _grafx.Render(graph);
    }
    private void DrawGrid(Graphics g)
    {
        // Grid lines are drawn every _drawAllign * _drawScale pixels. The black frame is inset by
        // one grid step, so at scale 1 with step 5 it starts at (5,5) and is 10 pixels smaller
        // than the panel in each direction.
        int smallGridAllign = (int)(_drawAllign * _drawScale);
        g.FillRectangle(Brushes.White, 0, 0, Width, Height);
        
        for (int k = 0; k < Width; k++)
        {
            g.DrawLine(new Pen(Color.FromArgb(220, 220, 220)), (int)(k * _drawAllign * _drawScale), 0, (int)(k * _drawAllign * _drawScale), Height);
        }

        for (int k = 0; k < Height; k++)
        {
            g.DrawLine(new Pen(Color.FromArgb(220, 220, 220)), 0, (int)(k * _drawAllign * _drawScale), Width, (int)(k * _drawAllign * _drawScale));
        }

        g.DrawRectangle(new Pen(Color.FromArgb(0,0,0), _drawScale), smallGridAllign, smallGridAllign, Width - smallGridAllign * 2, Height - smallGridAllign * 2);
    }

    /// <summary>
    /// Paint reuses the back buffer as it is, so any change to the scheme needs RedrawBack before
    /// the next paint.
    /// </summary>
    private void DrawSheetPanel_Paint(object sender, PaintEventArgs e)
    {
        UpdateSchematic();
        _grafx.Render(e.Graphics);
    }

    private void ResizeDrawSheet()
    {
        // The sheet size is rounded up to a whole number of grid steps, then scaled. Width 297
        // with step 5 gives 300, and at scale 1.25 that becomes 375 pixels.
        Width = (int)(_drawAllign * Math.Ceiling((decimal)_sizeX / _drawAllign));
        Height = (int)(_drawAllign * Math.Ceiling((decimal)_sizeY / _drawAllign));
        
        Width = (int)(Width * _drawScale);
        Height = (int)(Height*_drawScale);

        RecalCulateBuffer();
    }

    public void DrawBack(Graphics gr, AppState state) //метод отрисовки схемы
    {
        // In debug mode only blocks go into the back buffer. Lines are drawn each frame by
        // DrawDebug in DrawAction.
        if (_debugMode)
        {
            _blockManager.Draw(gr,state);
        }
        else
        {
            // During a single-object move only the manager that owns the moved object receives the
            // move state. The other manager draws as inactive.
            if (state == AppState.ST_MOVEONE)
            {
                if (_isOneBlockMove)
                {
                    _blockManager.Draw(gr, state);
                    _lineManager.Draw(gr, AppState.ST_INACTIVE);
                }
                else
                {
                    _blockManager.Draw(gr, AppState.ST_INACTIVE);
                    _lineManager.Draw(gr, state);
                }
            }
            else
            {
                _blockManager.Draw(gr, state);
                _lineManager.Draw(gr, state);
            }
        }
    }

    /// <summary>
    /// Draws the overlays that change with every pointer move, on top of the copied back buffer.
    /// </summary>
    public void DrawAction(Graphics gr, bool dragCondition, bool addPhantom, AppState state, int dragEnter_X, int curr_X, int dragEnter_Y, int curr_Y) //метод отрисовки схемы
    {
        if (_debugMode)
        {
            _lineManager.DrawDebug(gr);
        }
        if (dragCondition) DrawDrag(gr, state, dragEnter_X, curr_X, dragEnter_Y, curr_Y);
        if (_lineManager.IsPointAdding()) _lineManager.DrawAddPointPhantom(gr, curr_X, curr_Y);
    }

    /// <summary>
    /// Draws everything in one pass without the two buffers. DrawIntoGraphic uses it to render onto
    /// another Graphics at a chosen scale.
    /// </summary>
    public void DrawSchematic(Graphics gr, bool dragCondition, bool addPhantom, AppState state, int dragEnter_X, int curr_X, int dragEnter_Y, int curr_Y) //метод отрисовки схемы
    {
        if (_debugMode)
        {
            _blockManager.Draw(gr, state);
            _lineManager.DrawDebug(gr);
        }
        else
        {
            _blockManager.Draw(gr, state);
            _lineManager.Draw(gr, state);
        }
        if (dragCondition) DrawDrag(gr, state, dragEnter_X, curr_X, dragEnter_Y, curr_Y);
        if (_lineManager.IsPointAdding()) _lineManager.DrawAddPointPhantom(gr, curr_X, curr_Y);
    }

    public void DrawDrag(Graphics gr, AppState state, int dragEnterX, int currX, int dragEnterY, int currY)
    {
        switch (state)
        {
            case AppState.ST_MOVESELECTED:
                _blockManager.DrawPhantoms(gr, currX - dragEnterX, currY - dragEnterY);
                _lineManager.DrawPhantoms(gr, currX - dragEnterX, currY - dragEnterY);
                break;
            case AppState.ST_MOVEONE:
                if (_isOneBlockMove) _blockManager. DrawOneFantom(gr, currX - dragEnterX, currY - dragEnterY);
                else _lineManager.DrawOneFantom(gr, currX - dragEnterX, currY - dragEnterY);
                break;
            // The second value on each axis is the rectangle's size, not a corner. Pointer (20,60)
            // with press (50,40) gives an origin of (20,40) and a size of 30 by 20.
            case AppState.ST_AREASELECT:
                float selLeftTopX, selRightBottomX;
                if (currX < dragEnterX)
                {
                    selLeftTopX = currX;
                    selRightBottomX = dragEnterX - currX;
                }
                else
                {
                    selLeftTopX = dragEnterX;
                    selRightBottomX = currX - dragEnterX;
                }
                float selLeftTopY, selRightBottomY;
                if (currY < dragEnterY)
                {
                    selLeftTopY = currY;
                    selRightBottomY = dragEnterY - currY;
                }
                else
                {
                    selLeftTopY = dragEnterY;
                    selRightBottomY = currY - dragEnterY;
                }
                gr.DrawRectangle(new Pen(Brushes.LightSkyBlue), (int)(selLeftTopX * _drawScale), (int)(selLeftTopY*_drawScale), (int)(selRightBottomX * _drawScale), (int)(selRightBottomY * _drawScale));
                break;
            default:
                break;
        }

    }

    private void SaveBackup()
    {
        // Saving after an undo discards the redo tail. With snapshots 0 to 4 and the counter at 2,
        // entries 4 and 3 are removed, the new snapshot becomes entry 3, and the counter becomes
        // 3.
        if (_autoBackupCounter < _memList.Count-1)
        {
            for(int i = _memList.Count-1; i > _autoBackupCounter; i--)
            {
                 _memList.RemoveAt(i);
            }
        }
        // The snapshot holds the sheet size and scale attributes followed by the managers' export.
        // Undo and Redo read it back in that same layout.
        MemoryStream stringWriter = new MemoryStream();
        XmlTextWriter writer = new XmlTextWriter(stringWriter, Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();
        writer.WriteStartElement("SchematicData");
        writer.WriteAttributeString("drawScale", _drawScale.ToString());
        writer.WriteAttributeString("sizeX", _sizeX.ToString());
        writer.WriteAttributeString("sizeY", _sizeY.ToString());
        ExportToXML(writer);
        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Close();
        _memList.Add(stringWriter.ToArray());
        _autoBackupCounter = _memList.Count-1;
    }

    /// <summary>
    /// Blocks are tested before lines, so a point over both picks the block.
    /// </summary>
    public bool IsOnObject(int x, int y)
    {
        if (_blockManager.IsOnBlock(x, y))
        {
            ClickOnBlock(x, y);
            return true;
        }
        if (_lineManager.IsOnLine(x, y))
        {
            ClickOnLine(x, y);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Decides whether a drag moves only the clicked block or the whole selection. Clicking a block
    /// outside the current selection replaces the selection with that block. Clicking inside a
    /// multi-selection, or on the one selected block while lines are also selected, moves
    /// everything selected.
    /// </summary>
    private void ClickOnBlock(int x, int y)
    {
        _isOneLineMove = false;
        switch (_blockManager.CountSelected())
        {
            case 0:
                DeselectAll();
                _blockManager.Select(x, y);
                _isOneBlockMove = true;
                break;
            case 1:
                if (!_blockManager.IsOnSelectedBlock(x, y))
                {
                    DeselectAll();
                    _blockManager.Select(x, y);
                    _isOneBlockMove = true;
                }
                else
                {
                    if (_lineManager.CountSelected() != 0)
                    {
                        _isOneBlockMove = false;
                    }
                    else _isOneBlockMove = true;
                }
                break;
            default:
                if (_blockManager.IsOnSelectedBlock(x, y))
                {
                    _isOneBlockMove = false;
                }
                else
                {
                    DeselectAll();
                    _blockManager.Select(x, y);
                    _isOneBlockMove = true;
                }
                
                break;
        }
    }

    private void ClickOnLine(int x, int y)
    {
        _isOneBlockMove = false;
        // Any selected line that is clicked keeps the selection, and _isOneLineMove keeps its
        // previous value.
        switch (_lineManager.CountSelected())
        {
            case 0:
                DeselectAll();
                _lineManager.Select(x, y);
                _isOneLineMove = true;
                break;
            default:
                if (!_lineManager.IsOnSelectedLine(x, y))
                {
                    DeselectAll();
                    _lineManager.Select(x, y);
                    _isOneLineMove = true;
                }
                break;
        }
        
    }

    public void CheckForUnion()
    {
        _lineManager.CheckForUnion(_reader);
    }

    public void MoveOne(int dx, int dy, int sizeX = 0, int sizeY = 0)
    {
        // Pin movement marks are cleared before each move.
        _blockManager.RefreshPinMoved();
        if (_isOneBlockMove)
        {
            _blockManager.MoveOne(dx, dy, sizeX, sizeY);
        }
        else
        {
            _lineManager.MoveOne(dx, dy, sizeX, sizeY);
            // A moved line is rechecked for merging with the lines it now touches.
            _lineManager.CheckForUnion(_reader);
        }
    }

    public void MoveSelected(int dx, int dy, int sizeX, int sizeY)
    {
        _blockManager.RefreshPinMoved();
        _blockManager.MoveSelected(dx, dy, sizeX, sizeY);
        _lineManager.MoveSelected(dx, dy, sizeX, sizeY);
    }

    public void DeselectAll()
    {
        _blockManager.DeselectAll();
        _lineManager.DeselectAll();
    }

    public void SelectAll()
    {
        _blockManager.SelectAll();
        _lineManager.SelectAll();
        Analyse();
        RedrawBack();
        RedrawSchematic();
    }

    public void AreaSelection(int ltX, int ltY, int rbX, int rbY)
    {
        _blockManager.AreaSelection(ltX, ltY, rbX, rbY);
        _lineManager.AreaSelection(ltX, ltY, rbX, rbY);
    }

    public void SetVarValue(string name, int value)
    {
        _lineManager.SetVarValue(name, value);
    }

    public void SetScale(float inpScale)
    {
        _drawScale = inpScale;
        _lineManager.SetScale(inpScale);
        _blockManager.SetScale(inpScale);
    }

    public bool OpenProperties(int x, int y) 
    {
        return _blockManager.OpenProperties(x, y);
    }

    public void DeleteSelected(Device device)
    {
        _blockManager.DeleteSelected(_lineManager.GetLineList(), device);
        _lineManager.DeleteSelected();
    }

    public void RemoveDeletedBlocksFromLists(Device device)
    {
        _blockManager.RemoveDeletedBlocksFromLists(device);
    }

    public void UpdateLists(Device device)
    {
        _blockManager.UpdateLists(device);
    }

    public void DeleteAll()
    {
        _blockManager.DeleteAll();
        _lineManager.DeleteAll();
    }

    /// <summary>
    /// The manager writes blocks first and lines second. PasteFromXML and ImportFromXML expect that
    /// same order.
    /// </summary>
    public void CopyFromXML(XmlTextWriter writer)
    {
        _blockManager.CopyFromXML(writer);
        _lineManager.CopyFromXML(writer);
    }

    /// <summary>
    /// Writes the same content as CopyFromXML. The parameterless CutFromXML removes the selection
    /// afterwards.
    /// </summary>
    public void CutFromXML(XmlTextWriter writer)
    {
        _blockManager.CopyFromXML(writer);
        _lineManager.CopyFromXML(writer);
    }

    /// <summary>
    /// The reader must be positioned on the SchematicData element. An empty or missing block list
    /// is skipped with one extra Read so the line list can be checked next. tempSize is passed to
    /// both managers unchanged.
    /// </summary>
    public void PasteFromXML(XmlTextReader reader, int tempSize)
    {
        reader.Read();

        if( reader.Name == "BlockList" && !reader.IsEmptyElement )
        {
            _blockManager.PasteFromXML(reader, tempSize);
        }
        else reader.Read();

        if ( reader.Name == "ConnList" && !reader.IsEmptyElement ) 
        {
            _lineManager.PasteFromXML(reader, tempSize);
        }
        reader.Read();
    }

    public void Undo()
    {
        if (_addLineMode) return;
        // Snapshot 0 is the oldest state, so there is nothing earlier to restore.
        if (_autoBackupCounter == 0) return;
        DeleteAll();
        _autoBackupCounter--;
        MemoryStream stringWriter = new MemoryStream();
        stringWriter.Write(_memList[_autoBackupCounter], 0, _memList[_autoBackupCounter].GetLength(0));
        stringWriter.Seek(0, SeekOrigin.Begin);
        XmlTextReader reader = new XmlTextReader(stringWriter);
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // The first Read consumes the XML declaration and the second lands on SchematicData, whose
        // size attributes are read. The scale is not taken from the snapshot, and the current one
        // is kept.
        reader.Read();
        reader.Read();
        _sizeX = Convert.ToInt32(reader.GetAttribute("sizeX"));
        _sizeY = Convert.ToInt32(reader.GetAttribute("sizeY"));
        SetScale(_drawScale);
        ImportFromXML(reader,RedrawMethod, _dockingManager);
        reader.Read();
        reader.Close();
        Analyse();
        RedrawBack();
        RedrawSchematic();
    }

    public void Redo()
    {
        if (_addLineMode) return;
        // Returns when the counter already points at the last snapshot.
        if (_autoBackupCounter > _memList.Count-2) return;
        _autoBackupCounter++;
        DeleteAll();
        MemoryStream stringWriter = new MemoryStream();
        stringWriter.Write(_memList[_autoBackupCounter], 0, _memList[_autoBackupCounter].GetLength(0));
        stringWriter.Seek(0, SeekOrigin.Begin);
        XmlTextReader reader = new XmlTextReader(stringWriter);
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.Read();
        reader.Read();
        _sizeX = Convert.ToInt32(reader.GetAttribute("sizeX"));
        _sizeY = Convert.ToInt32(reader.GetAttribute("sizeY"));
        SetScale(_drawScale);
        ImportFromXML(reader, RedrawMethod, _dockingManager);
        reader.Read();
        reader.Close();
        Analyse();
        RedrawBack();
        RedrawSchematic();
    }

    public void SetVarableValue(string varName, int value)
    {
        SetVarValue(varName, value);
    }

    public void GetCompileData(XmlWriter writer)
    {
        // Analyse returning true means the scheme has errors. WriteCompileData relies on the
        // analyzer state that this call leaves behind.
        if (Analyse())
        {
            throw new CompileLogicException(_analyzer.ErrorFlags, _panelName);
        }
        if (CheckInputsOutputs(RedrawMethod, _dockingManager))
        {
            WriteCompileData(writer);
        }
        else
        {
            throw new Exception("Имеются некорректные данные в блоках на схеме " + _panelName);
        }
    }

    public void StartDebugMode()
    { 
        DeselectAll();
        SetDebugMode(true);
        _debugMode = true;
    }

    public void DrawIntoGraphic(Graphics gr, float scl)
    {
        // The scale is changed only for this drawing and then restored. The panel size and buffers
        // are left untouched.
        float oldScale = _drawScale;
        SetScale(scl);
        DrawSchematic(gr, false, false, AppState.ST_INACTIVE, 0, 0, 0, 0);
        SetScale(oldScale);
    }

    public void StopDebugEvent()
    {
        SetDebugMode(false);
        _debugMode = false;
        RedrawBack();
        RedrawSchematic();
    }

    public void AddBlock(BlockDesc descriptor)
    {
        // An invalid descriptor is not added, but the sheet is still analysed, redrawn and
        // snapshotted.
        if (descriptor.IsValid())
        {
            _blockManager.AddBlock(descriptor, true);
        }
        Analyse();
        RedrawSchematic();
        SaveBackup();
    }

    public void AddBlockDescList(List<BlockDesc> descList, List<string> varNames)
    {
        _varNames.AddRange(varNames);
        LinesIsLoaded = true;
        // Blocks in the named group go through AddInOutBlock and all other blocks through
        // AddBlock. Unlike AddBlock, this method does not call Analyse.
        foreach (BlockDesc blockDesc in descList.Where(blockDesc => blockDesc.IsValid()))
        {
            if (blockDesc.group == "Разъёмы") _blockManager.AddInOutBlock(blockDesc);
            else _blockManager.AddBlock(blockDesc);
        }
        RedrawSchematic();
        SaveBackup();
    }

    public void DrawLines()
    {
        // Runs only while the loaded lines are not marked as drawn.
        if (!IsDrawnLoadedLines)
        {
            var blockList = _blockManager.GetBlockList();
            foreach (var v in _varNames)
            {
                var pinList = new List<Pin>();
                // The name is copied into a loop-local variable before the lambda captures it.
                var name = v;
                foreach (var list in blockList.Select(block => block.GetPoint(name)).Where(p => p != null))
                {
                    pinList.AddRange(list);
                }
                // A line is created only for names that appear on at least two pins.
                if (pinList.Count > 1) _lineManager.AddLineOnPoints(pinList);
            }
            CheckForUnion();
            Analyse();
            RedrawBack();
            RedrawSchematic();
            SaveBackup();
            // Set after SaveBackup, so the marker is the snapshot before this one. Undoing past it
            // makes DrawLines run again.
            IsDrawnLoadedLines = true;
        }
    }

    public void AddLine()
    {
        // Toggles line mode. Turning it on also arms the creation of a new line.
        if (!_addLineMode)
        {
            _addLineMode = true;
            _createLineMode = true;
        }
        else
        {
            _addLineMode = false;
            _createLineMode = false;
        }
    }

    public void AddLineEvent(object sender, EventArgs e)
    {
        AddLine();
    }

    public void ZoomInEvent()
    {
        // Each step multiplies the scale by 1.25 while it is below 5, so starting from 1 the scale
        // can reach about 5.96. ResizeDrawSheet also redraws the back buffer.
        if (_drawScale < 5)
        {
            _drawScale *= 1.25F;
            SetScale(_drawScale);
            ResizeDrawSheet();
            RedrawSchematic();
        }
    }

    public void ZoomInEvent(object sender, EventArgs e)
    {
        ZoomInEvent();
    }

    public void ZoomOutEvent()
    {
        // Each step divides the scale by 1.25 while it is above 0.3, so starting from 1 the last
        // allowed step goes from 0.328 to about 0.262.
        if (_drawScale > 0.3F)
        {
            _drawScale /= 1.25F;
            SetScale(_drawScale);
            ResizeDrawSheet();
            RedrawSchematic();
        }
    }

    public void ZoomOutEvent(object sender, EventArgs e)
    {
        ZoomOutEvent();
    }

    public void DeleteEvent(object sender, EventArgs e)
    {
        DeleteEvent();
    }

    public void DeleteEvent()
    {
        if (_addLineMode) return;
        DeleteSelected(_deviceObj);
        Analyse();
        SaveBackup();
        RedrawBack();
        RedrawSchematic();
    }

    public void RemoveDeletedBlocksFromLists()
    {
        if (_deviceObj == null) return;
        RemoveDeletedBlocksFromLists(_deviceObj);
    }

    public void UpdateLists()
    {
        if (_deviceObj == null) return;
        UpdateLists(_deviceObj);
    }

    public void CopyFromXML()
    {
        if (_addLineMode) return;
        // The buffer file is a relative path, so it resolves against the process's current working
        // directory.
        XmlTextWriter writer = new XmlTextWriter("bsbglbeb.buf", Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();
        writer.WriteStartElement("SchematicData");
        writer.WriteAttributeString("drawScale", _drawScale.ToString());
        writer.WriteAttributeString("sizeX", _sizeX.ToString());
        writer.WriteAttributeString("sizeY", _sizeY.ToString());
        
        CopyFromXML(writer);

        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Close();
    }

    public void CutFromXML()
    {
        if (_addLineMode) return;
        XmlTextWriter writer = new XmlTextWriter("bsbglbeb.buf", Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();
        writer.WriteStartElement("SchematicData");
        writer.WriteAttributeString("drawScale", _drawScale.ToString());
        writer.WriteAttributeString("sizeX", _sizeX.ToString());
        writer.WriteAttributeString("sizeY", _sizeY.ToString());

        CutFromXML(writer);

        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Close();
        // Cut removes the selection only after it has been written to the buffer, then saves a
        // snapshot like Delete.
        DeleteSelected(_deviceObj);
        Analyse();
        SaveBackup();
        RedrawBack();
        RedrawSchematic();
    }

    public void PasteFromXML(int tempSize = 2)
    {
        if (_addLineMode) return;
        XmlTextReader reader = new XmlTextReader("bsbglbeb.buf");
        reader.XmlResolver = null;
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // The two Reads pass the declaration and stop on SchematicData, which the overload below
        // expects.
        reader.Read();
        reader.Read();

        PasteFromXML(reader, tempSize);

        reader.Read();
        reader.Close();
        SaveBackup();
        Analyse();
        RedrawBack();
        RedrawSchematic();
    }

    public string GetPanelName()
    {
        return _panelName;
    }

    public void SetDebugMode(bool inpDebugMode)
    { 
        _debugMode = inpDebugMode;
    }

    /// <summary>
    /// True when the scheme has errors; an error thrown by the analyzer is shown to the user and
    /// counts as one.
    /// </summary>
    public bool Analyse()
    {
        try
        {
             return _analyzer.Analyse(_lineManager.GetLineList(), _blockManager.GetBlockList());
        }
        catch(Exception ex)
        {
            MessageBox.Show($@"В схеме возникла ошибка:{ex.Message}. Сделайте отмену действия", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return true;
        }
        
    }

    /// <summary>
    /// Writes the result of the last Analyse call. GetCompileData makes sure that call has just
    /// happened.
    /// </summary>
    public void WriteCompileData(XmlWriter writer)
    {
        _analyzer.WriteAnalysedData(writer);
    }

    public void WriteXml(XmlTextWriter writer, string device)
    {
        writer.WriteStartElement("SchematicData");
        writer.WriteAttributeString("name", _panelName); 
        // The device attribute is written only when a device name is given. Numbers use the
        // current culture's format.
        if(device != String.Empty) writer.WriteAttributeString("device", device);
        writer.WriteAttributeString("drawScale", _drawScale.ToString(System.Globalization.CultureInfo.CurrentCulture));
        writer.WriteAttributeString("sizeX", _sizeX.ToString(System.Globalization.CultureInfo.CurrentCulture));
        writer.WriteAttributeString("sizeY", _sizeY.ToString(System.Globalization.CultureInfo.CurrentCulture));

        ExportToXML(writer);

        writer.WriteEndElement();
    }

    public void WriteXml(XmlTextWriter writer)
    {
        WriteXml(writer, String.Empty);
    }

    /// <summary>
    /// Expects the reader one node before the SchematicData element.
    /// </summary>
    public void ReadXml(XmlTextReader reader)
    {
        reader.Read();
        ReadOtherXmlData(reader);
    }

    public bool ReadXml(XmlTextReader reader, string device)
    {
        reader.Read();
        // A sheet saved without a device attribute gives null here and so never matches an empty
        // device string. Any exception during the load returns false, and changes made before the
        // exception stay in place.
        string schDeviceType = reader.GetAttribute("device");
        if (schDeviceType != device) return false;

        try
        {
            ReadOtherXmlData(reader);
        }
        catch
        {
            return false;
        }

        return true;
    }

    private void ReadOtherXmlData(XmlTextReader reader)
    {
        string drawScaleString = reader.GetAttribute("drawScale");
        if (drawScaleString != null)
        {
            // Both ',' and '.' are mapped to the current decimal separator, so "1,25" and "1.25"
            // both read as 1.25 under either culture.
            drawScaleString = drawScaleString.Replace(",", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            _drawScale = Convert.ToSingle(drawScaleString);
        }
        else
        {
            MessageBox.Show("Файл СПЛ невозможно открыть. Он поврежден или изменен", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }
        _panelName = reader.GetAttribute("name");
        // A missing size attribute converts to 0.
        _sizeX = Convert.ToInt32(reader.GetAttribute("sizeX"));
        _sizeY = Convert.ToInt32(reader.GetAttribute("sizeY")); 
        // The file replaces the sheet, as Undo replaces it with a snapshot.
        DeleteAll();
        // The scale is pushed to both managers before import so the imported objects use it.
        SetScale(_drawScale);
        ImportFromXML(reader, RedrawMethod, _dockingManager);
        reader.Read();
        // The panel and buffers are rebuilt for the loaded size. The load is also appended to the
        // undo history rather than replacing it.
        ResizeDrawSheet();
        Analyse();
        RedrawSchematic();
        RedrawBack();
        SaveBackup();
    }

    public void ExportToXML(XmlTextWriter writer)
    {
        _blockManager.ExportToXML(writer);
        _lineManager.ExportToXML(writer);
    }

    public void ImportFromXML(XmlTextReader reader, Action redraw, Crownwood.Magic.Docking.DockingManager manager)
    {
        // Kept so later line merges during MoveOne and CheckForUnion can use it.
        _reader = reader;
        reader.Read();
        
        if (reader.Name == "BlockList" && !reader.IsEmptyElement)
        {
            _blockManager.ImportFromXML(reader);
        }
        // This check does not advance the reader, so it sees the line list only if the block
        // import leaves the reader on it.
        if (reader.Name == "ConnList" && !reader.IsEmptyElement) 
        {
            _lineManager.ImportFromXML(reader);
        }

        // The result is ignored here. GetCompileData is where failed inputs or outputs stop
        // compilation.
        CheckInputsOutputs(redraw, manager);
        reader.Read();
    }

    public bool CheckInputsOutputs(Action redraw, Crownwood.Magic.Docking.DockingManager manager)
    {
        return _blockManager.CheckInputsOutputs(redraw, manager);
    }

    public void CloseInvalidListForm()
    {
        _blockManager.CloseInvalidListForm();
    }
}

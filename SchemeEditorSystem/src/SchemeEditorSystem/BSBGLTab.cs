/*
 * Hosts one schematic editor as a tab page: the SchematicSystem control sits inside an
 * auto-scrolling panel, and that panel sits inside a ToolStripContainer with a toolbar docked on
 * the left. The tab remembers the panel's scroll offsets and puts them back when the schematic
 * gets focus, and keeps a separate snapshot for while a block's property form is open. A
 * right-button drag pans the view, and Ctrl plus the mouse wheel zooms. Keyboard shortcuts and
 * toolbar buttons are passed to the schematic. One of the InitializeBSBGLSheet overloads must run
 * before any other member is used, because they all use the schematic and panel that it creates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace SchemeEditorSystem
{
    public class BSBGLTab : Crownwood.Magic.Controls.TabPage
    {
        /// <summary>
        /// The schematic being edited. It is created by either InitializeBSBGLSheet overload, and
        /// the toolbar buttons and event handlers are bound to this instance.
        /// </summary>
        private SchematicSystem _schematic;
        
        private Panel _panel;
        private ToolStrip _editorToolStrip;
        /// <summary>
        /// Last known panel scroll offsets. They are updated by scroll events, by the mouse wheel
        /// and at the end of a pan, and _BSBGLTab_Enter writes them back.
        /// </summary>
        private int _hScrollMemory = 0;
        private int _vScrollMemory = 0;

        /// <summary>
        /// Value passed to the next Ctrl+V paste. It starts at 2 and grows by one with each paste,
        /// so three pastes in a row pass 2, 3 and 4. Mouse down, copy, cut and undo set it back to
        /// 2.
        /// </summary>
        private int _tempSize = 2;

        /// <summary>
        /// Offsets saved when a block's property form opens. They are kept apart from the general
        /// scroll memory so that scrolling while the form is open does not change the position
        /// restored when it closes.
        /// </summary>
        private int _hScrollMemoryOpenPropform = 0;
        private int _vScrollMemoryOpenPropform = 0;

        /// <summary>
        /// True between a right-button press and its release on the schematic. panStart holds the
        /// point where that press happened.
        /// </summary>
        private bool isOnPan = false;
        private Point panStart;
        
        /// <summary>
        /// Builds the schematic from a device given as a string, then builds the surrounding
        /// controls.
        /// </summary>
        public void InitializeBSBGLSheet(string name, SheetFormat sFormat, string device, Crownwood.Magic.Docking.DockingManager manager)
        {
            _schematic =
                new SchematicSystem(name, sFormat, device,
                    manager);
            InitControls(name);

        }

        /// <summary>
        /// Same as the string overload except for the device type given to SchematicSystem.
        /// InitControls must come after the schematic is created because it subscribes to its
        /// events.
        /// </summary>
        public void InitializeBSBGLSheet(string name, SheetFormat sFormat, SYREDOR.Devices.Device device,
            Crownwood.Magic.Docking.DockingManager manager)
        {
            _schematic =
                new SchematicSystem(name, sFormat, device,
                    manager);
            InitControls(name);
        }

        /// <summary>
        /// Puts the schematic in a scrolling panel and the panel in a tool strip container, and
        /// wires every handler the tab uses. It assumes _schematic is already set.
        /// </summary>
        private void InitControls(string name)
        {
            _panel = new System.Windows.Forms.Panel();
            _panel.AutoScroll = true;
            _panel.Controls.Add(_schematic);
            _panel.Dock = System.Windows.Forms.DockStyle.Fill;
            _panel.Location = new System.Drawing.Point(0, 0);
            _panel.Name = name;
            _panel.TabIndex = 0;
            // The panel's Scroll and MouseWheel events keep the scroll memory current, so that a
            // later focus restore returns to where the user left the view.
            _panel.Scroll += new ScrollEventHandler(_schematic_Scroll);
            _panel.MouseWheel += new MouseEventHandler(_panel_MouseWheel);

            _schematic.PreviewKeyDown += new PreviewKeyDownEventHandler(OnPreviewKeyDown);
            _schematic.MouseWheel += new MouseEventHandler(_schematic_MouseWheel);
            _schematic.MouseDown += new MouseEventHandler(_schematic_MouseDown);
            _schematic.MouseUp += new MouseEventHandler(_schematic_MouseUp);
            // Each time the schematic gains focus, the view jumps back to the remembered scroll
            // offsets.
            _schematic.GotFocus += new EventHandler(_BSBGLTab_Enter);
            // The block manager reports when a property form opens and closes, so the tab can save
            // the scroll position and put it back afterwards.
            _schematic.BlockManager.OpenPropFormAction += _openPropertyForm;
            _schematic.BlockManager.ClosePropFormAction += _closePropertyForm;

            ToolStripContainer TSContainer = new ToolStripContainer();
            TSContainer.BottomToolStripPanelVisible = false;
            TSContainer.ContentPanel.Controls.Add(_panel);
            TSContainer.ContentPanel.Size = new System.Drawing.Size(347, 436);
            TSContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            // The toolbar buttons bind to _schematic methods when they are created, so this call
            // has to follow the schematic's creation.
            _editorToolStrip = CreateToolStrip();
            TSContainer.LeftToolStripPanel.Controls.Add(_editorToolStrip);
            TSContainer.Location = new System.Drawing.Point(0, 3);
            TSContainer.Name = "MainToolStripContainer";
            TSContainer.RightToolStripPanelVisible = false;
            TSContainer.Size = new System.Drawing.Size(371, 436);
            TSContainer.TabIndex = 6;
            TSContainer.Text = "toolStripContainer1";
            TSContainer.TopToolStripPanelVisible = false;
                        
            Title = name;
            // Makes the container, holding the toolbar and the panel, the visible content of this
            // tab page.
            Control = TSContainer;

            // When the tab is disposed, the schematic's invalid-list form is closed with it.
            Disposed += (sender, args) =>
            {
               _schematic.CloseInvalidListForm();
            };
        }
        
       
        
        public SchematicSystem Schematic
        {
            get { return _schematic; }
        }

        public string TabName
        {
            get { return _title; }
        }

        public void UpdateTitle()
        {
            // Takes the title from the schematic's panel name. Focusing the schematic next also
            // triggers the scroll restore through the GotFocus handler.
            Title = _schematic.GetPanelName();
            _schematic.Focus();
        }
        
        /// <summary>
        /// Перемещение области отрисовки схемы
        /// </summary>
        private void _schematic_MouseUp(object sender, MouseEventArgs e)
        {
            // Panning happens once, on release, not while the mouse moves. The drag distance is
            // added to each scroll value and held between 0 and Maximum.
            if (isOnPan)
            {
                isOnPan = false;
                _schematic.Cursor = Cursors.Cross;
                // Example: a press at X=100, a release at X=40 and a current value of 30 give
                // 100-40+30=90, so if 90 is within Maximum the value moves by 60 to 90. A negative
                // result gives 0 instead.
                if ((this.panStart.X - e.X + _panel.HorizontalScroll.Value) < 0)
                {
                    _panel.HorizontalScroll.Value = 0;
                }
                else if ((this.panStart.X - e.X + _panel.HorizontalScroll.Value) > _panel.HorizontalScroll.Maximum)
                {
                    _panel.HorizontalScroll.Value = _panel.HorizontalScroll.Maximum;
                }
                else
                {
                    _panel.HorizontalScroll.Value += this.panStart.X - e.X;
                }
                                                
                if ((this.panStart.Y - e.Y + _panel.VerticalScroll.Value) < 0)                
                {
                    _panel.VerticalScroll.Value = 0;
                }
                else if ((this.panStart.Y - e.Y + _panel.VerticalScroll.Value) > _panel.VerticalScroll.Maximum)
                {
                    _panel.VerticalScroll.Value = _panel.VerticalScroll.Maximum;
                }
                else
                {
                    _panel.VerticalScroll.Value += this.panStart.Y - e.Y;
                }
                // The scroll memory is saved after the pan so that the next focus restore keeps
                // the panned position.
                _hScrollMemory = _panel.HorizontalScroll.Value;
                _vScrollMemory = _panel.VerticalScroll.Value;
            }
        }

        /// <summary>
        /// Обработка перемещения области отрисовки
        /// </summary>
        private void _schematic_MouseDown(object sender, MouseEventArgs e)
        {
            // Any mouse press starts paste numbering again from 2.
            _tempSize = 2;

            // Only the right button starts a pan. Further presses while a pan is active do not
            // move panStart.
            if (e.Button == MouseButtons.Right)
                if (!isOnPan)
                {
                    isOnPan = true;
                    _schematic.Cursor = Cursors.NoMove2D;
                    panStart = e.Location;                    
                }            
        }

        /// <summary>
        /// Запоминает смещение области отрисовки схемы при открытии окошка с настройками блоков 
        /// </summary>
        private void _openPropertyForm()
        {
            // Saves the current offsets at the moment the block manager reports a property form
            // opening.
            _hScrollMemoryOpenPropform = _panel.HorizontalScroll.Value;
            _vScrollMemoryOpenPropform = _panel.VerticalScroll.Value;
        }

        /// <summary>
        /// Возвращает смещение области отрисовки схемы при закрытии окошка с настройками блоков 
        /// </summary>
        private void _closePropertyForm()
        {
            // Setting AutoScrollPosition with positive offsets scrolls the panel back to the
            // position saved when the form opened.
            _panel.AutoScrollPosition = new Point(_hScrollMemoryOpenPropform, _vScrollMemoryOpenPropform);
        }
        
        /// <summary>
        /// Обработка события получения фокуса элементом
        /// </summary>
        public void _BSBGLTab_Enter(object sender, EventArgs e)
        {
            // Puts back the last remembered offsets and redraws the panel.
            _panel.AutoScrollPosition = new Point(_hScrollMemory, _vScrollMemory);
            _panel.Invalidate();
        }

        /// <summary>
        /// Обработка события скроллирования области отрисовки
        /// </summary>
        private void _schematic_Scroll(object sender, ScrollEventArgs e)
        {
            // Only the axis named by the event is updated. The other axis keeps its remembered
            // value.
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
                _hScrollMemory = e.NewValue;
            else
                _vScrollMemory = e.NewValue;
        }

        /// <summary>
        /// Обработка события прокрутки колёсика мыши при нажатии на Ctrl
        /// </summary>
        private void _schematic_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                // The wheel zooms only while Ctrl is held: a positive Delta zooms in, anything
                // else zooms out. Any exception thrown by the zoom is swallowed.
                if ((ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (e.Delta > 0)
                    {
                        _schematic.ZoomInEvent();
                    }
                    else
                    {
                        _schematic.ZoomOutEvent();
                    }
                }

            }
            catch (Exception)
            {
                // ignored
            }


        }

        /// <summary>
        /// Обработка события прокрутки колёсика мыши при перемещении области отрисовки
        /// </summary>
        private void _panel_MouseWheel(object sender, MouseEventArgs e)
        {
            // Reads the offsets after the wheel has scrolled the panel, so the scroll memory
            // follows wheel scrolling too.
            _hScrollMemory = _panel.HorizontalScroll.Value;
            _vScrollMemory = _panel.VerticalScroll.Value;
        }

        public void RemoveDeletedBlocksFromLists()
        {
            _schematic.RemoveDeletedBlocksFromLists();
        }

        public void UpdateLists()
        {
            _schematic.UpdateLists();
        }

        /// <summary>
        /// Delete works on its own. The letter keys act only with Ctrl held.
        /// </summary>
        private void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    _schematic.DeleteEvent();
                    break;
                case Keys.C:
                    if (e.Control)
                    {
                        _tempSize = 2;
                        _schematic.CopyFromXML();
                    }
                    break;
                case Keys.V:
                    if (e.Control)
                    {
                        // Each paste in a row receives a larger value than the one before, because
                        // the counter is increased after every paste.
                        _schematic.PasteFromXML(_tempSize);
                        _tempSize++;
                    }
                    break;
                case Keys.D:
                    if (e.Control)
                    {
                        // Ctrl+D copies and pastes at once, always passing 2, and leaves the
                        // Ctrl+V counter unchanged.
                        _schematic.CopyFromXML();
                        _schematic.PasteFromXML(2);
                    }
                    break;
                case Keys.Z:
                    if (e.Control)
                    {
                        // Undo starts paste numbering again, the same way copy and cut do.
                        _tempSize = 2;
                        _schematic.Undo();
                    }
                    break;
                case Keys.Y:
                    if (e.Control)
                    {
                        _schematic.Redo();
                    }
                    break;
                case Keys.A:
                    if (e.Control)
                    {
                        _schematic.SelectAll();
                    }
                    break;
                case Keys.X:
                    if (e.Control)
                    {
                        _tempSize = 2;
                        _schematic.CutFromXML();
                    }
                    break;
                case Keys.B:
                    break;
                case Keys.W:
                    break;

            }
        }


        /// <summary>
        /// Builds the left toolbar with four image-only buttons: zoom in, zoom out, add line and
        /// delete. Each button's Click is bound directly to a handler on the current _schematic.
        /// </summary>
        protected ToolStrip CreateToolStrip()
        {
            ToolStrip mainToolStrip = new ToolStrip();
            ToolStripButton zoomInToolStripButton = new ToolStripButton();
            ToolStripButton zoomOutToolStripButton = new ToolStripButton();
            ToolStripButton wireToolStripButton = new ToolStripButton();
            ToolStripButton deleteToolStripButton = new ToolStripButton();


            mainToolStrip.Items.AddRange(new ToolStripItem[] { zoomInToolStripButton, zoomOutToolStripButton, wireToolStripButton, deleteToolStripButton });
            mainToolStrip.Location = new System.Drawing.Point(0, 0);
            mainToolStrip.Name = "MainToolStrip";
            mainToolStrip.Size = new System.Drawing.Size(816, 25);
            mainToolStrip.TabIndex = 0;
            mainToolStrip.Text = "toolStrip1";

            // 
            // zoomInToolStripButton
            // 
            
            zoomInToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            zoomInToolStripButton.Image = AssemblyResource.Resource1.zoomin;
            zoomInToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            zoomInToolStripButton.Name = "zoominToolStripButton";
            zoomInToolStripButton.Size = new System.Drawing.Size(23, 22);
            zoomInToolStripButton.Text = "Приблизить";
            // The handler is bound to the schematic instance that exists now, so the toolbar has
            // to be rebuilt if _schematic is replaced.
            zoomInToolStripButton.Click += new EventHandler(_schematic.ZoomInEvent);

            // 
            // zoomOutToolStripButton
            // 

            zoomOutToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            zoomOutToolStripButton.Image = AssemblyResource.Resource1.zoomout;
            zoomOutToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            zoomOutToolStripButton.Name = "zoomoutToolStripButton";
            zoomOutToolStripButton.Size = new System.Drawing.Size(23, 22);
            zoomOutToolStripButton.Text = "Отдалить";
            zoomOutToolStripButton.Click += new EventHandler(_schematic.ZoomOutEvent);

            wireToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            wireToolStripButton.Image = AssemblyResource.Resource1.Wire;
            wireToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            wireToolStripButton.Name = "wireToolStripButton";
            wireToolStripButton.Size = new System.Drawing.Size(23, 22);
            wireToolStripButton.Text = "Добавить линию";
            wireToolStripButton.Click += new EventHandler(_schematic.AddLineEvent);

            deleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            deleteToolStripButton.Image = AssemblyResource.Resource1.delete;
            deleteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            deleteToolStripButton.Name = "wireToolStripButton";
            deleteToolStripButton.Size = new System.Drawing.Size(23, 22);
            deleteToolStripButton.Text = "Удалить";
            deleteToolStripButton.Click += new EventHandler(_schematic.DeleteEvent);
            // Docking the toolbar on the left matches the container's left tool strip panel, where
            // InitControls places it.
            mainToolStrip.Dock = DockStyle.Left;
            return mainToolStrip;
        }


    }
}

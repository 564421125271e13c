/*
 * Shows one scheme block, scaled and centered, inside a double-buffered panel. SetViewElement
 * stores the descriptor, and UpdateFromDesc derives the block's size and pin list from it.
 * RedrawSchematic then refits the scale, reallocates the buffers and composes the picture. Each
 * Paint and Resize runs that same redraw, so the view follows the panel's current size.
 * Composition copies the white background buffer into the working buffer, then draws either a
 * plain block (rectangle, pins, type label) or, for the connector group, an arrow-shaped terminal
 * with its name. Geometry is kept in unscaled grid units and multiplied by DrawScale only when
 * drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.BlockS;
namespace LANNOLIO { 
public class BlockPreView : Panel
{
    /// <summary>
    /// Stays false until SetViewElement supplies a descriptor, so UpdateSchematic shows only the
    /// blank background and does not read desc while it is unset.
    /// </summary>
    private bool draw = false;
    /// <summary>
    /// Pixels per unscaled unit, recomputed by ResizeDrawSheet so the block plus a one-cell margin
    /// on each side fits the panel.
    /// </summary>
    private float DrawScale;
    private int DrawAllign;//Размер сетки

    private BufferedGraphicsContext context;
    private BufferedGraphics grafx;
    /// <summary>
    /// Back holds only the white background; grafx is rebuilt from it on each UpdateSchematic and
    /// is the buffer copied to the screen.
    /// </summary>
    private BufferedGraphics Back;

    private BlockDesc desc;

    private String name;//Название блока
    private String type;//Тип элемента
    private int pinMaxNum;//кол-во пинов
    private int width;//ширина элемента
    private int heigth;//Высота элемента
    private float typeSize;//размер типа
    private float typeKoef;
    private List<Pin> pinList = new List<Pin>();//Список пинов

    /// <summary>
    /// Offset, in unscaled units, that centers the block's margin box inside the panel; the block
    /// itself starts one DrawAllign further in.
    /// </summary>
    private int posX;
    private int posY;

    public BlockPreView()
    {
        InitSchematicSystem();
    }

    #region Display
    private void InitSchematicSystem()
    {
        this.BackColor = System.Drawing.Color.White;
        this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.Cursor = System.Windows.Forms.Cursors.Cross;
        this.ImeMode = System.Windows.Forms.ImeMode.Close;
        this.Location = new System.Drawing.Point(8, 10);
        this.Name = "DisplayWindow";
        this.Size = new System.Drawing.Size(381, 318);
        this.TabIndex = 0;
        this.InitVariables();

        this.Paint += new System.Windows.Forms.PaintEventHandler(DrawSheetPanel_Paint);
        this.Resize += new EventHandler(ResizeSheet);

    }

    private void InitVariables()
    {
        DrawScale = 1.0f;
        DrawAllign = 10;
        // The default 10x10-cell size keeps ResizeDrawSheet from dividing by zero before any
        // descriptor sets real dimensions.
        width = DrawAllign*10;
        heigth = DrawAllign*10;

        ResizeDrawSheet();
        RecalCulateBuffer();
        UpdateSchematic();
    }



    private void ResizeSheet(object sender, EventArgs e)
    {
        RedrawSchematic();
    }

    private void RecalCulateBuffer()
    {
        // Each old buffer is freed before one sized to the current panel is allocated; the
        // background buffer is painted white once here rather than on every redraw.
        context = BufferedGraphicsManager.Current;
        context.MaximumBuffer = new Size(this.Width, this.Height);
        if (grafx != null)
        {
            grafx.Dispose();
            grafx = null;
        }
        using (Graphics target = this.CreateGraphics())
            grafx = context.Allocate(target, new Rectangle(0, 0, this.Width, this.Height));

        context.MaximumBuffer = new Size(this.Width, this.Height);
        if (Back != null)
        {
            Back.Dispose();
            Back = null;
        }
        using (Graphics target = this.CreateGraphics())
            Back = context.Allocate(target, new Rectangle(0, 0, this.Width, this.Height));
        DrawGrid(Back.Graphics);
    }

    public void UpdateSchematic()
    {
        // Copying the background first wipes the previous frame from grafx before the block is
        // drawn again.
        this.Back.Render(grafx.Graphics);
        if (draw)
        {
            // Connector blocks get the arrow-shaped terminal drawing; every other group gets the
            // rectangle with pins.
            if (desc.group != "Разъёмы")
                this.Draw(grafx.Graphics, Brushes.Black, 0,0);
            else
                this.InternalDrawInOut(grafx.Graphics,Brushes.Black,0,0);

        }
    }


    public void RedrawSchematic()
    {
        Graphics f = this.CreateGraphics();
        // Refit and reallocate before composing, so the frame matches the panel's size at this
        // moment.
        ResizeDrawSheet();
        RecalCulateBuffer();
        this.UpdateSchematic();
        grafx.Render(f);
    }
    #endregion


    private void DrawGrid(Graphics g)
    {
        g.FillRectangle(Brushes.White, 0, 0, this.Width, this.Height);
    }

    //--обработчики событий----------------
    #region
    private void DrawSheetPanel_Paint(object sender, PaintEventArgs e)
    {
        // The whole picture is rebuilt on each paint, then the finished buffer is copied to the
        // paint target.
        RedrawSchematic();
        grafx.Render(e.Graphics);
    }

    private void ResizeDrawSheet()
    {

        // The block is fitted along whichever dimension is tighter. With the default 381x318 panel
        // and a 100x100 block, 3.18 is not above 3.81, so the height decides: DrawScale = 318/120
        // = 2.65, posX = (143.77 - 120)/2 truncated to 11, posY = 0.
        if ((float)this.Height / heigth > (float)this.Width / width)
        {
            DrawScale = (float)this.Width / (width + 2 * DrawAllign);
            posX = (int)((this.Width/DrawScale- (width + 2 * DrawAllign)) / 2);
            posY = (int)((this.Height / DrawScale - (heigth + 2 * DrawAllign)) / 2);
        }
        else
        {
            DrawScale = (float)this.Height / (heigth+2*DrawAllign);
            posX = (int)((this.Width / DrawScale - (width + 2 * DrawAllign)) / 2);
            posY = (int)((this.Height / DrawScale - (heigth + 2 * DrawAllign)) / 2);
        }
        RecalCulateBuffer();
    }

    #endregion
    //-------------------------------------


    private void Draw(Graphics gr, Brush color,int relX,int relY)
    {
        StringFormat strFormat = new StringFormat();
        //Рисуем блок
        gr.DrawRectangle(new Pen(color), (posX + relX + DrawAllign) * DrawScale, (posY + relY + DrawAllign) * DrawScale, width * DrawScale, heigth * DrawScale);
        //Рисуеи пины
        foreach (Pin p in pinList)
        {
            InternalDrawPin(gr,p,color,relX,relY);
        }
        //Рисуем название элемента
        strFormat.Alignment = StringAlignment.Center;
        strFormat.Alignment = StringAlignment.Center;
        // The x argument equals posX + relX + DrawAllign + width/2, the block's horizontal center;
        // the label sits on the block's top edge.
        gr.DrawString(type, new Font(FontFamily.GenericSansSerif, typeSize * DrawScale), color, 0.5f*(2*(posX+relX)+width+2*DrawAllign)*DrawScale, (posY+relY + DrawAllign) * DrawScale, strFormat);
    }

    private void InternalDrawInOut(Graphics gr, Brush color, int relX, int relY)
    {
        StringFormat strFormat;
        //Рисуеи пины
        foreach (Pin p in pinList)
        {
            InternalDrawPinInOut(gr, p, color, relX, relY);
        }
        //Рисуем название элемента
        strFormat = new StringFormat();
        strFormat.Alignment = StringAlignment.Center;
        // Centered like the plain block's label but half a cell higher, above the terminal.
        gr.DrawString(name, new Font(FontFamily.GenericSansSerif, typeSize * DrawScale), color, 0.5f * (2 * (posX + relX) + width + 2 * DrawAllign) * DrawScale, (posY + relY + 0.5f * DrawAllign) * DrawScale, strFormat);
    }

    private void InternalDrawPinInOut(Graphics gr, Pin inpPin, Brush color, int relX, int relY)
    {
        StringFormat strFormat = new StringFormat();


        int sXpos = 0;
        int sYpos = posY+DrawAllign * (inpPin.Position + 1);


        if (inpPin.Orientation == PinOrientation.PO_LEFT)
        {
            sXpos = posX;

            // Left terminal: a pentagon pointing left, with its flat back at 4 cells, straight
            // sides from 4 to 2 cells and its tip 1 cell from posX, where the lead line drawn at
            // the end meets it.
            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + 4 * DrawAllign),DrawScale * ( sYpos + relY - 0.5f * DrawAllign), DrawScale * ( posX+ relX + 4 * DrawAllign),DrawScale * ( sYpos + relY + 0.5f * DrawAllign));
            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + 4 * DrawAllign),DrawScale * ( sYpos + relY - 0.5f * DrawAllign), DrawScale * ( posX+ relX + 2.0f * DrawAllign),DrawScale * ( sYpos + relY - 0.5f * DrawAllign));
            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + 4 * DrawAllign),DrawScale * ( sYpos + relY + 0.5f * DrawAllign), DrawScale * ( posX+ relX + 2.0f * DrawAllign),DrawScale * ( sYpos + relY + 0.5f * DrawAllign));

            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + 2.0f * DrawAllign),DrawScale * ( sYpos + relY - 0.5f * DrawAllign), DrawScale * ( posX+ relX + DrawAllign),DrawScale * ( sYpos + relY));
            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + 2.0f * DrawAllign),DrawScale * ( sYpos + relY + 0.5f * DrawAllign), DrawScale * ( posX+ relX + DrawAllign),DrawScale * ( sYpos + relY));
            strFormat.Alignment = StringAlignment.Near;
            try{
                // A missing name or a failing draw leaves the terminal unlabeled. The 10 and 5
                // pixel offsets are added after scaling.
                gr.DrawString(desc.userData["inOutName"], new Font(FontFamily.GenericSansSerif, typeSize * DrawScale), color, (sXpos + relX + 2 * DrawAllign) * DrawScale + 10, (sYpos - 0.3f * DrawAllign + relY) * DrawScale - 5, strFormat);
            }
            catch{
            }
        }
        else
        {
            // UpdateFromDesc sets connector width to 3 cells, so this is posX + 4 cells, the tip
            // of the right-pointing arrow drawn below, and the lead runs from there one cell
            // outward.
            sXpos = posX + width + DrawAllign;

            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + DrawAllign),DrawScale * ( sYpos + relY - 0.5f * DrawAllign), DrawScale * ( posX+ relX + DrawAllign),DrawScale * ( sYpos + relY + 0.5f * DrawAllign));
            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + DrawAllign),DrawScale * ( sYpos + relY - 0.5f * DrawAllign), DrawScale * ( posX+ relX + 3 * DrawAllign),DrawScale * ( sYpos + relY - 0.5f * DrawAllign));
            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + DrawAllign),DrawScale * ( sYpos + relY + 0.5f * DrawAllign), DrawScale * ( posX+ relX + 3 * DrawAllign),DrawScale * ( sYpos + relY + 0.5f * DrawAllign));

            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + 3 * DrawAllign),DrawScale * ( sYpos + relY - 0.5f * DrawAllign), DrawScale * ( posX+ relX + 4 * DrawAllign),DrawScale * ( sYpos + relY));
            gr.DrawLine(new Pen(color), DrawScale * ( posX+ relX + 3 * DrawAllign),DrawScale * ( sYpos + relY + 0.5f * DrawAllign), DrawScale * ( posX+ relX + 4 * DrawAllign),DrawScale * ( sYpos + relY));
            strFormat.Alignment = StringAlignment.Far;
            try{
                gr.DrawString(desc.userData["inOutName"], new Font(FontFamily.GenericSansSerif, typeSize * DrawScale), color, (sXpos + relX - DrawAllign) * DrawScale -10, (sYpos - 0.3f * DrawAllign + relY) * DrawScale - 5, strFormat);
            }
            catch{
            }
        }
        gr.DrawLine(new Pen(color), (sXpos + relX) * DrawScale, (sYpos + relY) * DrawScale, (sXpos + relX + DrawAllign) * DrawScale, (sYpos + relY) * DrawScale);
    }

    private void InternalDrawPin(Graphics gr,Pin inpPin,Brush color,int relX,int relY)
    {
        StringFormat strFormat = new StringFormat();


        int sXpos = 0;
        // Pin rows are one cell apart; position 0 lies on the block's top edge, posY + DrawAllign.
        int sYpos = posY+DrawAllign * (inpPin.Position + 1);


        if (inpPin.Orientation == PinOrientation.PO_LEFT)
        {
            sXpos = posX;
            // Inverted pins get a bubble 0.4 cells across, centered on the block's left edge.
            if (inpPin.PinType == PinType.PT_INVERSE)
                gr.DrawEllipse(new Pen(color), (sXpos+relX + 0.8f * DrawAllign) * DrawScale, (sYpos + relY - 0.2f * DrawAllign) * DrawScale, 0.4f * DrawAllign * DrawScale, 0.4f * DrawAllign * DrawScale);
            strFormat.Alignment = StringAlignment.Near;
            // The name starts at the edge and runs into the block.
            gr.DrawString(inpPin.PinName, new Font(FontFamily.GenericSansSerif, typeSize * DrawScale), color, (sXpos+ relX+ DrawAllign) * DrawScale, (sYpos - 0.3f * DrawAllign + relY) * DrawScale, strFormat);
        }
        else
        {
            // Right pins start at the block's right edge; the name is right-aligned to end there
            // and the lead line extends outward.
            sXpos = posX + width+DrawAllign;
            if (inpPin.PinType == PinType.PT_INVERSE)
                gr.DrawEllipse(new Pen(color), (sXpos + relX - 0.2f * DrawAllign) * DrawScale, (sYpos + relY - 0.2f * DrawAllign) * DrawScale, 0.4f * DrawAllign * DrawScale, 0.4f * DrawAllign * DrawScale);
            strFormat.Alignment = StringAlignment.Far;
            gr.DrawString(inpPin.PinName, new Font(FontFamily.GenericSansSerif, typeSize * DrawScale), color, (sXpos+relX) * DrawScale, (sYpos - 0.3f * DrawAllign + relY) * DrawScale, strFormat);
        }
        gr.DrawLine(new Pen(color), (sXpos+relX) * DrawScale, (sYpos + relY) * DrawScale, (sXpos + relX + DrawAllign) * DrawScale, (sYpos + relY) * DrawScale);
    }

    #region ElemLoader
    /// <summary>
    /// Snaps to the nearest multiple of DrawAllign. Math.Round rounds halves to even: 23 gives 20,
    /// 27 gives 30, 25 gives 20 and 35 gives 40.
    /// </summary>
    void AllignNumber(ref int x)
    {
        int a = x;
        x = (int)(DrawAllign * Math.Round((double)a / DrawAllign));
    }

    void UpdateFromDesc()
    {
        type = desc.TypeElem;
        name = desc.name;
        typeSize = 0.5f * DrawAllign;
        typeKoef = 0.7f;
        pinMaxNum = 0;
        // These snap the descriptor's own fields in place before the pins are built from them.
        AllignNumber(ref desc.posX);
        AllignNumber(ref desc.posY);

        pinList.Clear();
        foreach(PinDesc p in desc.listPinDesc)
        {
            // pinMaxNum starts at 0, so an empty pin list still yields a one-cell-high block.
            if (p.Position > pinMaxNum) pinMaxNum = p.Position;
            pinList.Add(new Pin(p,desc.posX, desc.posY, 5,1f));
        }
        

        // Example: a highest position of 3 gives 40 units, four rows.
        heigth = (pinMaxNum + 1) * DrawAllign;

        int labelSize = 0;
        foreach(Pin p in pinList)
        {
            if (p.PinName.Length > labelSize) labelSize = p.PinName.Length;
        }
        
        // Text width is estimated as characters times typeSize times typeKoef, 3.5 units per
        // character on a 10-unit grid. A 7-character type gives 24.5, above 20, so width becomes
        // 10 * ceil(2.45) = 30.
        if (2 * DrawAllign < type.Length*typeSize*typeKoef)
        {
            width = (int)(DrawAllign * Math.Ceiling((double)(type.Length * typeSize*typeKoef /  DrawAllign)));
        }
        else
        {
            width = 2 * DrawAllign;
        }

        // Pin names can stand on both sides, so twice the longest name must fit; a 6-character
        // name needs 42 units and widens 30 to 50.
        if (2 * labelSize * typeSize * typeKoef > width)
        {
            width = (int)(DrawAllign*Math.Ceiling((double)( 2*labelSize * typeSize * typeKoef / DrawAllign)));
        }

        // Connectors use a fixed 3-cell width that the terminal drawing depends on.
        if(desc.group == "Разъёмы")
        {
            width = 3 * DrawAllign;
        }
    }

    public void SetViewElement(BlockDesc descriptor)
    {
        // UpdateSchematic reads desc whenever draw is true, so both are set here before the
        // redraw.
        draw = true;
        desc = descriptor;
        UpdateFromDesc();
        RedrawSchematic();
    }
    #endregion
}
}

// Stand-in for the shape library SYREDOR.NShape (a variant of NShape), which is not in the tree: the
// shape kinds the display editor draws, with only the members the display graphics and ButtonBase call. The display
// graphics also match three of the editor's own shape classes by their class name ("Polyline", "Picture",
// "DisconnectorSymbol"), so those three are here as well.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SYREDOR.NShape
{
    /// <summary>Rotation of a picture, in degrees.</summary>
    public enum AngleEnum
    {
        Angle0 = 0,
        Angle90 = 90,
        Angle180 = 180,
        Angle270 = 270
    }

    /// <summary>A picture's image.</summary>
    public class NamedImage
    {
        public Image Image { get; set; }
    }

    /// <summary>A shape with a width and a height around its centre (X, Y).</summary>
    public class RectangleBase : Shape
    {
        public RectangleBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }

        public RectangleBase(ShapeType shapeType, IStyleSet styleSet)
            : base(shapeType, styleSet)
        {
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public override Rectangle GetBoundingRectangle(bool tight) =>
            new Rectangle(this.X - this.Width / 2, this.Y - this.Height / 2, this.Width, this.Height);

        public override void CopyFrom(Shape source)
        {
            base.CopyFrom(source);
            if (source is RectangleBase rectangle)
            {
                this.Width = rectangle.Width;
                this.Height = rectangle.Height;
            }
        }
    }

    /// <summary>A picture: the display shows the image stored under its Identity.</summary>
    public class PictureBase : RectangleBase
    {
        public PictureBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }

        public PictureBase(ShapeType shapeType, IStyleSet styleSet)
            : base(shapeType, styleSet)
        {
        }

        /// <summary>Id of the picture's image in the display file.</summary>
        public ushort Identity { get; set; }

        public NamedImage Image { get; set; }

        /// <summary>Rotation in degrees.</summary>
        public int Angle { get; set; }

        public virtual AngleEnum Angles
        {
            get => (AngleEnum)this.Angle;
            set => this.Angle = (int)value;
        }

        /// <summary>Flag the display file keeps in the top bit of the picture's button-and-rotation word.</summary>
        public bool Test1 { get; set; }

        /// <summary>The stand-in's pictures store no fields of their own: derived shapes add theirs.</summary>
        public static IEnumerable<EntityPropertyDefinition> GetPropertyDefinitions(int version)
        {
            yield break;
        }

        public override void CopyFrom(Shape source)
        {
            base.CopyFrom(source);
            if (source is PictureBase picture)
            {
                this.Identity = picture.Identity;
                this.Image = picture.Image;
                this.Angle = picture.Angle;
                this.Test1 = picture.Test1;
            }
        }
    }

    /// <summary>A picture whose shown image follows a device state (0..3).</summary>
    public class DynamicPictureBase : PictureBase
    {
        public DynamicPictureBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }

        public byte State { get; set; }

        public string BaseFirst { get; set; }

        public string DiscretFirst { get; set; }

        public string BaseSecond { get; set; }

        public string DiscretSecond { get; set; }
    }

    /// <summary>A text.</summary>
    public class TextBase : RectangleBase
    {
        public TextBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }

        public string Text { get; set; } = "";

        /// <summary>Value the display file keeps in the high byte of the text's character count.</summary>
        public byte Test3 { get; set; }
    }

    /// <summary>A text with a number in it, "title=000unit": the number has IdNumberTemplateLength digits.</summary>
    public class TextCompositeBase : TextBase
    {
        public TextCompositeBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }

        /// <summary>Id of the number's format in the display file (0x3EE..0x3F7).</summary>
        public ushort IdNumberTemplate { get; set; }

        public int IdNumberTemplateLength { get; set; }

        public string BaseFirst { get; set; }

        public string DiscretFirst { get; set; }

        public string BaseSecond { get; set; }

        public string DiscretSecond { get; set; }
    }

    /// <summary>A list: the display shows one of the Result texts, chosen by BitCount bits.</summary>
    public class ListBase : TextBase
    {
        public ListBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }

        /// <summary>The texts the list can show.</summary>
        public List<string> Result { get; set; } = new List<string>();

        public List<string> Bases { get; set; } = new List<string>();

        public List<string> Signals { get; set; } = new List<string>();

        /// <summary>Length of the longest text.</summary>
        public byte MaxLength => (byte)(this.Result.Count == 0 ? 0 : this.Result.Max(r => r.Length));

        /// <summary>All texts, each padded to MaxLength, one after another.</summary>
        public string ResultString => string.Concat(this.Result.Select(r => r.PadRight(this.MaxLength)));

        /// <summary>Bits needed to choose one of the texts.</summary>
        public byte BitCount
        {
            get
            {
                byte bits = 1;
                while ((1 << bits) < this.Result.Count)
                {
                    bits++;
                }
                return bits;
            }
        }
    }

    /// <summary>A line through Points (diagram coordinates).</summary>
    public class PolylineBase : Shape
    {
        public PolylineBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }

        public List<Point> Points { get; set; } = new List<Point>();

        public override Rectangle GetBoundingRectangle(bool tight)
        {
            int left = this.Points.Min(p => p.X);
            int top = this.Points.Min(p => p.Y);
            return new Rectangle(left, top, this.Points.Max(p => p.X) - left, this.Points.Max(p => p.Y) - top);
        }
    }

    /// <summary>A line whose colour follows a device state.</summary>
    public class DynamicPolylineBase : PolylineBase
    {
        public DynamicPolylineBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }
    }

    /// <summary>A circle around its centre (X, Y).</summary>
    public class CircleBase : Shape
    {
        public CircleBase(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }

        public int Diameter { get; set; }

        public override Rectangle GetBoundingRectangle(bool tight) =>
            new Rectangle(this.X - this.Diameter / 2, this.Y - this.Diameter / 2, this.Diameter, this.Diameter);
    }

    /// <summary>The editor's line.</summary>
    public class Polyline : PolylineBase
    {
        public Polyline(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }
    }

    /// <summary>The editor's picture.</summary>
    public class Picture : PictureBase
    {
        public Picture(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }
    }

    /// <summary>The editor's disconnector symbol, a circle.</summary>
    public class DisconnectorSymbol : CircleBase
    {
        public DisconnectorSymbol(ShapeType shapeType, Template template)
            : base(shapeType, template)
        {
        }
    }
}

// Stand-in for the shape library SYREDOR.NShape (a variant of NShape), which is not in the tree: the
// shape base, its type, template and the shape collection, with only the members the display graphics and ButtonBase
// call. X and Y are the shape's reference point (the centre of rectangle-like shapes, as the callers
// subtract half the bounding width and height to get the left and top).
using System.Collections.Generic;
using System.Drawing;

namespace SYREDOR.NShape
{
    /// <summary>Type of a shape; the callers only pass it on to the constructors.</summary>
    public class ShapeType
    {
    }

    /// <summary>Style set a shape is created with; the callers only pass it on to the constructors.</summary>
    public interface IStyleSet
    {
    }

    /// <summary>Template a shape was made from: the display editor sorts its pictures by Description and Name.</summary>
    public class Template
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }

    /// <summary>Line style of a shape.</summary>
    public class LineStyle
    {
        public int LineWidth { get; set; } = 1;
    }

    /// <summary>Shape stored in a repository: the repository has it write and read its fields.</summary>
    public interface IEntity
    {
        void SaveFields(IRepositoryWriter writer, int version);

        void LoadFields(IRepositoryReader reader, int version);
    }

    /// <summary>Base of all shapes.</summary>
    public abstract class Shape : IEntity
    {
        protected Shape(ShapeType shapeType, Template template)
        {
            this.Template = template;
        }

        protected Shape(ShapeType shapeType, IStyleSet styleSet)
        {
        }

        public Template Template { get; private set; }

        public int X { get; set; }

        public int Y { get; set; }

        public LineStyle LineStyle { get; set; } = new LineStyle();

        /// <summary>Number of the shape on the diagram.</summary>
        public int Number { get; set; }

        /// <summary>Number of the shape whose menu position this shape takes its colour from (0: none).</summary>
        public int BindingNumber { get; set; }

        /// <summary>Number of the background colour set the shape is drawn with.</summary>
        public byte ColorNumberBase { get; set; }

        /// <summary>Colour of the shape's line or text (an ARGB value).</summary>
        public int Test2 { get; set; }

        public abstract Rectangle GetBoundingRectangle(bool tight);

        /// <summary>Left edge of the given shape.</summary>
        public ushort GetCorrectX(Shape shape) => (ushort)shape.GetBoundingRectangle(false).Left;

        /// <summary>Top edge of the given shape.</summary>
        public ushort GetCorrectY(Shape shape) => (ushort)shape.GetBoundingRectangle(false).Top;

        public virtual void CopyFrom(Shape source)
        {
            this.Template = source.Template;
            this.X = source.X;
            this.Y = source.Y;
            this.LineStyle = source.LineStyle;
            this.Number = source.Number;
            this.BindingNumber = source.BindingNumber;
            this.ColorNumberBase = source.ColorNumberBase;
            this.Test2 = source.Test2;
        }

        /// <summary>The stand-in stores no fields of its own: derived shapes add theirs.</summary>
        protected virtual void LoadFieldsCore(IRepositoryReader reader, int version)
        {
        }

        /// <summary>The stand-in stores no fields of its own: derived shapes add theirs.</summary>
        protected virtual void SaveFieldsCore(IRepositoryWriter writer, int version)
        {
        }

        void IEntity.SaveFields(IRepositoryWriter writer, int version) => this.SaveFieldsCore(writer, version);

        void IEntity.LoadFields(IRepositoryReader reader, int version) => this.LoadFieldsCore(reader, version);
    }

    /// <summary>Shapes of a diagram.</summary>
    public interface IShapeCollection : IEnumerable<Shape>
    {
        int Count { get; }
    }

    /// <summary>Shapes of a diagram, in the order they were added.</summary>
    public class ShapeCollection : List<Shape>, IShapeCollection
    {
    }
}

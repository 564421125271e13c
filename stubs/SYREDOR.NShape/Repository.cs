// Stand-in for the shape library SYREDOR.NShape (a variant of NShape), which is not in the tree: the
// repository side of a shape, with only the members ButtonBase calls. A repository takes
// a shape type's field definitions from its static GetPropertyDefinitions(version) and has the shape
// write (SaveFieldsCore) and read (LoadFieldsCore) the values in the same order.
using System;

namespace SYREDOR.NShape
{
    public interface IRepositoryWriter
    {
        void WriteBool(bool value);

        void WriteByte(byte value);

        void WriteString(string value);
    }

    public interface IRepositoryReader
    {
        bool ReadBool();

        byte ReadByte();

        string ReadString();
    }

    /// <summary>A stored property of a shape type.</summary>
    public abstract class EntityPropertyDefinition
    {
        protected EntityPropertyDefinition(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A stored field of a simple type.</summary>
    public class EntityFieldDefinition : EntityPropertyDefinition
    {
        public EntityFieldDefinition(string name, Type type)
            : base(name)
        {
            this.Type = type;
        }

        public Type Type { get; }
    }
}

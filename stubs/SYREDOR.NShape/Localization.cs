// Stand-in for the shape library SYREDOR.NShape (a variant of NShape), which is not in the tree: the
// property grid attributes that name a property by a key of the library's string table. That table is
// not in the tree either, so the key itself is shown.
using System;
using System.ComponentModel;

namespace SYREDOR.NShape
{
    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string resourceKey)
            : base(resourceKey)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string resourceKey)
            : base(resourceKey)
        {
        }
    }
}

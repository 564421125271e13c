/*
 * Declares a StructBase subclass whose single field is a ushort array, marked with Layout position
 * 0 and a count of 3584 * 2 (7168 elements), and exposed through the bound FileStorage property.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Forms.FileSharing
{
    public class FileStorageStruct : StructBase
    {
        [Layout(0, Count = 3584 * 2)]
        private ushort[] _fileStorage;
        [BindingProperty(0)]
        public ushort[] FileStorage
        {
            get { return this._fileStorage; }
            set { this._fileStorage = value; }
        }
    }
}

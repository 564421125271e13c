using SYREDOR.Devices.StructHelperClasses;
using SYREDOR.Interfaces.Structs;

namespace SYREDOR.Devices.MemoryEntityClasses
{
    public enum OperationType
    {
        NONE,
        READ,
        WRITE,
    }

    public delegate void MemoryEntityOperationComplite(object sender);
}

/*
 * Defines the kind of memory operation and a completion callback that receives its sender.
 */
using SYREDOR.Devices.StructHelperClasses;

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

/*
 * Internal file-access kinds with explicit numeric codes 0, 1 and 2.
 */
namespace SYREDOR.Devices.MemoryEntityClasses.FileOperations
{
    internal enum FileAccess
    {
        READ_FILE = 0x0,
        WRITE_FILE = 0x1,
        DELETE_FILE = 0x2
    }
}

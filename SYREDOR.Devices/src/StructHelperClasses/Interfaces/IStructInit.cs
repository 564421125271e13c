/*
 * Contract for structures filled from a byte array and read back as 16-bit values.
 */
namespace SYREDOR.Devices.StructHelperClasses.Interfaces
{
    public interface IStructInit
    {
        void InitStruct(byte[] array);
        ushort[] GetValues();
    }
}

/*
 * Contract for structures that report size information and slot values for a given slot length.
 */
namespace SYREDOR.Devices.StructHelperClasses.Interfaces
{
    public interface IStruct
    {
        StructInfo GetStructInfo(int slotLen);

        object GetSlots(ushort start, bool slotArray, int slotLen);
    }
}

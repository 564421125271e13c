/*
 * Holds a structure's full size and whether it is laid out as a slot array.
 */
namespace SYREDOR.Devices.StructHelperClasses
{
    public struct StructInfo
    {
        public ushort FullSize;
        public bool SlotsArray;
    }
}

/*
 * Distinguishes the two memory kinds an address can belong to: data and code.
 */
namespace VELLATEC.HelperClasses
{
    internal enum MEMTYPE { DATA, CODE }
}

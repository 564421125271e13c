using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.CS.Structures
{
    /// <summary>
    /// Версия ПО ТЦС100 (с адреса 0x0010): старшая, младшая части и номер сборки, по слову на каждую
    /// </summary>
    public class VersionStruct : StructBase
    {
        [Layout(0)] private ushort _version1;
        [Layout(1)] private ushort _version2;
        [Layout(2)] private ushort _version3;

        public int Version1 => this._version1;

        public int Version2 => this._version2;

        public int Version3 => this._version3;

        /// <summary>
        /// Версия в виде "8.1.00"
        /// </summary>
        public string VersionFull => $"{this._version1}.{this._version2}.{this._version3:00}";

        public void SetVersion(ushort version1, ushort version2, ushort version3)
        {
            this._version1 = version1;
            this._version2 = version2;
            this._version3 = version3;
        }
    }
}

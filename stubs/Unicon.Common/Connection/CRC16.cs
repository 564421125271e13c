// Stand-in for the maker's common library (Unicon.Common), not in the tree: the Modbus CRC-16.
namespace Unicon.Common.Connection
{
    public static class CRC16
    {
        /// <summary>CRC-16/MODBUS of the first len bytes, byte-swapped: its high byte is the one sent first.</summary>
        public static ushort CalcCrcFast(byte[] data, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return (ushort)((crc << 8) | (crc >> 8));
        }

        /// <summary>The two CRC bytes of the whole array, in the order they are sent.</summary>
        public static byte[] GetModbusCrc16(byte[] data)
        {
            ushort crc = CalcCrcFast(data, data.Length);
            return new[] { Common.HIBYTE(crc), Common.LOBYTE(crc) };
        }
    }
}

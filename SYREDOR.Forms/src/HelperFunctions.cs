/*
 * Splits a block of values starting at a given address into consecutive Device.slot address ranges
 * of at most slotLen entries each. Each slot is built from a start address and that start plus its
 * entry count.
 */
using System.Collections.Generic;
using System.Linq;
using SYREDOR.Devices;

namespace SYREDOR.Forms
{
    public static class HelperFunctions
    {
        public static List<Device.slot> SetSlots(ushort[] values, ushort startAdress, int slotLen = 64)
        {
            List<Device.slot> ret = new List<Device.slot>();
            // Input of slotLen values or fewer, including an empty array, gives one slot; for
            // example, 10 values at 100 give (100, 110).
            if (values.Length > slotLen)
            {
                int slotCount = values.Length / slotLen;
                // For example, 150 values with slotLen 64 give two full slots and a remainder of
                // 22, so three slots: (s, s+64), (s+64, s+128), (s+128, s+150).
                int remainder = values.Length % slotLen;
                if (remainder != 0)
                {
                    slotCount++;
                }
                if(remainder != 0)
                {
                    Device.slot[] slots = new Device.slot[slotCount];
                    ushort _startAdr = startAdress;
                    for (int i = 0; i < slotCount - 1; i++)
                    {
                        slots[i] = new Device.slot(_startAdr, (ushort)(_startAdr + slotLen));
                        // Addresses are ushort, so this sum wraps past 65535.
                        _startAdr += (ushort)slotLen;
                    }
                    // Only the last slot holds the leftover values.
                    slots[slotCount - 1] = new Device.slot(_startAdr, (ushort)(_startAdr + remainder));
                    ret.AddRange(slots.ToArray());
                }
                else
                {
                    Device.slot[] slots = new Device.slot[slotCount];
                    ushort _startAdr = startAdress;
                    for (int i = 0; i < slotCount; i++)
                    {
                        slots[i] = new Device.slot(_startAdr, (ushort)(_startAdr + slotLen));
                        _startAdr += (ushort)slotLen;
                    }
                    ret.AddRange(slots.ToArray());
                }
            }
            else
            {
                ret.Add(new Device.slot(startAdress, (ushort)(startAdress + values.Length)));
            }
            return ret;
        }
    }
}

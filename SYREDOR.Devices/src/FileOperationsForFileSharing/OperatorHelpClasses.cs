/*
 * Cuts a word array into consecutive address ranges of at most slotLen words each, so that one
 * struct can be transferred as several device writes.
 */
using System.Collections.Generic;
using System.Linq;

namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    public static class OperatorHelpClasses
    {
        public static List<Device.slot> SetSlots(ushort[] values, ushort startAdress, int slotLen)
        {
            List<Device.slot> slotsList = new List<Device.slot>();
            // When everything fits in one slot, the range ends at the start address plus the array
            // length.
            if (values.Length <= slotLen)
            {
                var slot = new Device.slot(startAdress, (ushort)(startAdress + values.Length)) { Value = values };
                slotsList.Add(slot);
            }
            else
            {
                // For 2100 values and slotLen 1024, this gives full slots at 0x5000 and 0x5400,
                // then 52 values at 0x5800..0x5834.
                int num = values.Length / slotLen;
                int remnant = values.Length % slotLen;

                ushort startAddress = startAdress;
                for (int i = 0; i < num; i++)
                {
                    var slot = new Device.slot(startAddress, (ushort)(startAddress + slotLen));
                    slot.Value = values.Skip(i * slotLen).Take(slotLen).ToArray();
                    slotsList.Add(slot);
                    startAddress += (ushort)slotLen;
                }
                if (remnant != 0x0)
                {
                    var slot = new Device.slot(startAddress, (ushort)(startAddress + remnant));
                    // slotsList.Count equals num at this point, so this skips every full slot.
                    slot.Value = values.Skip(slotsList.Count * slotLen).Take(remnant).ToArray();
                    slotsList.Add(slot);
                }
            }

            return slotsList;
        }
    }
}

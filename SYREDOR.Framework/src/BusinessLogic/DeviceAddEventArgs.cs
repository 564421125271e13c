/*
 * Carries the result of adding a device to event handlers: the device object, the name it was
 * added under and whether the addition succeeded.
 */
using System;
using SYREDOR.Devices;

namespace SYREDOR.Framework.BusinessLogic
{
    public class DeviceAddEventArgs : EventArgs
    {
        public string DeviceName { get; set; }

        public bool Success { get; set; }

        public Device AddedDevice { get; set; }

        public DeviceAddEventArgs(Device device, string name, bool success)
        {
            this.AddedDevice = device;
            this.DeviceName = name;
            this.Success = success;
        }
    }
}

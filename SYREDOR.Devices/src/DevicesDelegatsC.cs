/*
 * Declares callback delegates for device events, with or without an index.
 */
using SYREDOR.Devices.MemoryEntityClasses;

namespace SYREDOR.Devices
{
    public delegate void OnDeviceEventHandler();
    public delegate void OnDeviceIndexEventHandler(int index);
}

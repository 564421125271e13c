using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces.Structs;

namespace SYREDOR.Devices
{
    public delegate void OnDeviceEventHandler();
    public delegate void OnDeviceIndexEventHandler(int index);
}

/*
 * Declares delegate signatures for device events: number and port changes, type detection, index,
 * caption and counter-load notifications, and plain sender callbacks.
 */
using SYREDOR.Devices.StructHelperClasses;

namespace SYREDOR.Devices
{
    public delegate void DeviceNumberChangedHandler(object sender, byte oldNumber, byte newNumber);

    public delegate void PortNumberChangedHandler(object sender, PortNumberChangedEventArgs e);

    /// <summary>
    /// Lets a handler return an object to the caller through the out parameter.
    /// </summary>
    public delegate void StructHandler(object structObject, out object currentObject);

    public delegate void DetermineHandler(object sender, string deviceType, byte deviceNumber);

    public delegate void IndexHandler(object sender, int index);

    public delegate void CaptionPropertyChanged();

    public delegate void LoadCounterOk(ushort[] data);

    public delegate void Handler(object sender);

    public delegate void SaveOrLoadProgramPicon();
}
